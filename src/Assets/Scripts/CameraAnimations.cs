/*
 * Animates an orthographic camera's size. It can snap to either preset size, ease from the start
 * size to the target size, or zoom out until a target transform is in view and then open the game
 * over screen.
 */
using System.Collections;
using UnityEngine;

public class CameraAnimations : MonoBehaviour
{
    [Header("References")]
    public Camera targetCamera;
    public Transform target;
    public Ui_Manager ui_Manager;

    [Header("Sizes")]
    public float startSize;
    public float targetSize;
    public float zoomOutSpeed;

    public void StartCameraSize()
    {
        targetCamera.orthographicSize = startSize;
    }

    public void TargetCameraSize()
    {
        targetCamera.orthographicSize = targetSize;
    }

    public void SetOrthographicSize()
    {
        // Stopping by name first makes a second call restart the ease, so two eases never run at
        // once.
        StopCoroutine("SetOrthographicSize_CR");
        StartCoroutine("SetOrthographicSize_CR");
    }

    private IEnumerator SetOrthographicSize_CR()
    {
        float t = 0f;
        float lerpDuration = 0.8f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            // With the 0.8 s duration, a 0.4 s frame gives t = 0.5, and SmoothStep(0, 1, 0.5) =
            // 0.5 puts the size halfway. SmoothStep clamps t, so the last step never overshoots
            // the target size.
            targetCamera.orthographicSize = Mathf.Lerp(startSize, targetSize, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
    }

    //widens the camera until it rests with the bottom of the stack (target) in view, then the game over screen
    public void CheckTargetVisible()
    {
        StopCoroutine("CheckTargetVisible_CR");
        StartCoroutine("CheckTargetVisible_CR");
    }

    private IEnumerator CheckTargetVisible_CR()
    {
        float height = float.NaN;
        // The starting NaN forces a first pass. After that it loops while the view's bottom edge
        // is above the target, or while the camera's y still changed since the last frame, so the
        // game over screen waits for a moving camera to settle.
        while (targetCamera.transform.position.y - targetCamera.orthographicSize > target.position.y || targetCamera.transform.position.y != height)
        {
            height = targetCamera.transform.position.y;
            if (height - targetCamera.orthographicSize > target.position.y)
            {
                targetCamera.orthographicSize += zoomOutSpeed * Time.deltaTime;
            }
            yield return null;
        }
        ui_Manager.OpenGameOver();
    }
}
