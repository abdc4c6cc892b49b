/*
 * Moves the transform along world axes with the arrow keys read through CF2Input, at Speed units
 * per second.
 */
using UnityEngine;
using ControlFreak2;

public class SimpleController : MonoBehaviour {

    public float Speed = 3;
	
	void Start () {
	
	}
	
	/// <summary>
	/// Keys are checked independently, so opposite keys cancel and diagonals add: Up and Right at
	/// Speed 3 move about 4.24 units per second.
	/// </summary>
	void Update () {
        if (CF2Input.GetKey(KeyCode.UpArrow))
        {
            transform.position += new Vector3(0,0,1) * Speed * Time.deltaTime;
        }
        if (CF2Input.GetKey(KeyCode.DownArrow))
        {
            transform.position += new Vector3(0,0,-1) * Speed * Time.deltaTime;
        }
        if (CF2Input.GetKey(KeyCode.LeftArrow))
        {
            transform.position += new Vector3(-1,0,0) * Speed * Time.deltaTime;
        }
        if (CF2Input.GetKey(KeyCode.RightArrow))
        {
            transform.position += new Vector3(1,0,0) * Speed * Time.deltaTime;
        }
    }
}
