using UnityEngine;

// Enemy requires this component; no script calls a member of it.
public class DamageManager : MonoBehaviour
{
}
