using UnityEngine;

// заставка загрузки, закрывает экран пока сменяются сцены
public class SplashScreenBehaviour : MonoBehaviour
{
	public void SetActiveness(bool isActive)
	{
		gameObject.SetActive(isActive);
	}
}
