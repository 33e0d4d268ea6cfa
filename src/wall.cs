/*
 * Sets up a screen-border wall in Awake based on its Type. It computes an inward normal, a
 * direction along the wall, and two endpoints 100 units either side of its position, and these
 * overwrite any values set in the inspector.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
	public enum Type {
		Left = 1,
		Right,
		Top,
		Bottom
	}
    public Type type;
    public Vector3 normal;
	public Vector3 line;
	public Vector3 p1;
    public Vector3 p2;
    
    void Awake()
    {
		Vector3 pos = transform.position;
		
		// Example: a Left wall at the origin gets normal right, p1 at (0,-100,0) and p2 at
		// (0,100,0). The enum starts at 1, so a field left at 0 falls to the default case, which
		// zeroes only normal and keeps line, p1 and p2 unchanged.
		switch(type)
		{
			case Type.Left:
				normal = Vector3.right;
				line = Vector3.down;
				p1 = pos + Vector3.down * 100.0f; 
				p2 = pos - Vector3.down * 100.0f; 
				break;
			case Type.Right:
				normal = Vector3.left;
				line = Vector3.up;
				p1 = pos + Vector3.up * 100.0f; 
				p2 = pos - Vector3.up * 100.0f; 
				break;
			case Type.Top:
				normal = Vector3.down;
				line = Vector3.left;
				p1 = pos + Vector3.left * 100.0f; 
				p2 = pos - Vector3.left * 100.0f; 
				break;
			case Type.Bottom:
				normal = Vector3.up;
				line = Vector3.right;
				p1 = pos + Vector3.right * 100.0f; 
				p2 = pos - Vector3.right * 100.0f; 
				break;
			default:
				normal = Vector3.zero;
				break;
		}
    }
}
