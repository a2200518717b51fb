using UnityEngine;
using Tapitalist;

// Небо над последней локацией: TouchCamera показывает его при свайпе вверх и возвращается назад
public class BlockingSkyBehaviour : MonoBehaviour
{
    private const float LocationHeight = 480;

    private static BlockingSkyBehaviour _instance;

    public static BlockingSkyBehaviour Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // Sits just above the last location. With 3 levels, y = 3 * 480 = 1440.
        transform.position = new Vector3(transform.position.x, GameLoader.Instance.gameLevels.Count * LocationHeight, transform.position.z);
    }
}
