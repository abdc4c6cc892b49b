using UnityEngine;

public class GamePlay : MonoBehaviour
{
    public static GamePlay instance;
    // The player that attacking animals chase.
    public GameObject player;

    void Awake()
    {
        instance = this;
    }
}
