using UnityEngine;

namespace Scripts.Demo
{
	/// <summary>
	/// Test character that is pushed with the arrow keys and respawns after a fall.
	/// </summary>
	public class Char : MonoBehaviour
	{
		private Rigidbody2D drop;

		private void Awake()
		{
			drop = GetComponent<Rigidbody2D>();
		}

		private void Update()
		{
			// Up gives one push per press, while left and right push on every frame the key is
			// held.
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				drop.AddForce(Vector3.up * 200f);
			}
			if (Input.GetKey(KeyCode.LeftArrow))
			{
				drop.AddForce(Vector3.left * 10f);
			}
			if (Input.GetKey(KeyCode.RightArrow))
			{
				drop.AddForce(Vector3.right * 5f);
			}
			// Below y = -6, motion is cleared and the character is moved back to (5.5, 0).
			if (transform.position.y < -6f)
			{
				GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				GetComponent<Rigidbody2D>().angularVelocity = 0f;
				transform.position = new Vector3(5.5f, 0f);
			}
		}
	}
}
