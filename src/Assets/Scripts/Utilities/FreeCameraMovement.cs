/*
 * Pans the main camera with the horizontal and vertical axes and zooms it with the scroll wheel.
 * It only does this while neither the escape menu nor the narrator menu is shown.
 */
using UnityEngine;

public class FreeCameraMovement : MonoBehaviour
{
    [SerializeField]
    private GameObject escMenuUI;
    [SerializeField]
    private GameObject narratorMenuUI;

    void Update()
    {
        if (!escMenuUI.activeInHierarchy && !narratorMenuUI.activeInHierarchy)
        {
            float x = Input.GetAxisRaw("Horizontal");
            float y = Input.GetAxisRaw("Vertical");

            // Moves 0.5 units per full axis value each frame, so the speed depends on the frame
            // rate.
            Camera.main.transform.Translate(new Vector3(x * .5f, y * .5f, 0));
            // Scrolling up shrinks the orthographic size, which zooms in. The size is clamped to
            // 1–40 below.
            Camera.main.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * 10;

            if (Camera.main.orthographicSize < 1)
            {
                Camera.main.orthographicSize = 1;
            }

            if (Camera.main.orthographicSize > 40)
            {
                Camera.main.orthographicSize = 40;
            }
        }
    }
}
