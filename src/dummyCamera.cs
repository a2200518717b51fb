using UnityEngine;

public class dummyCamera : MonoBehaviour {
	private Transform thisTransform; 
	private const float MAX_Y_POSITION = 239.4f;
	private const float MIN_Y_POSITION = -292.7f;
	private const float MAX_X_POSITION = 585.4f;
	private const float MIN_X_POSITION = -134.71f;
	private Vector3 clampedPosition;
	private Vector2 realSizeDelta;					// реальный размер background'ов в целых пикселях
	private float yAcceleration;						// текущее ускорение камеры по У
	private float xAcceleration; 						// текущее ускорение камеры по Х
		
	private void Awake () {
	}

	private void Update () {
	}	

	private void CheckCameraPosition() {
	}
	
	private void CalculateRealSize() {
	}
}
