using UnityEngine;

/// <summary>
/// Holds no logic; both Unity callbacks are empty.
/// </summary>
public class UIProfileScreenAnimationHandler : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
