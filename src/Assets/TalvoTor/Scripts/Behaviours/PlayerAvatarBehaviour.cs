using UnityEngine;
using UnityEngine.UI;

// Фото на аватаре игрока; на домашней локации дяди - фото дяди
public class PlayerAvatarBehaviour : MonoBehaviour
{
    private const string PlayerPhotoPath = "Sprites/Avatars/player";
    private const string UnclePhotoPath = "Sprites/Avatars/uncle";

    public void Initialize()
    {
        LoadUnclePhoto(false);
    }

    public void LoadUnclePhoto(bool isUncle)
    {
        GetComponent<Image>().sprite = Resources.Load<Sprite>(isUncle ? UnclePhotoPath : PlayerPhotoPath);
    }
}
