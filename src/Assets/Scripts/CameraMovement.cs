/*
 * Stores the camera's starting position in Awake, eases it upward from wherever it is by a given
 * amount over half a second, and snaps it back on reset.
 */
using DG.Tweening;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    Transform thisTrans;
    private Vector3 StartPosition;
    // Use this for initialization
    void Awake()
    {
        thisTrans = gameObject.GetComponent<Transform>();
        StartPosition = thisTrans.position;
    }
    public void Climb(float amount)
    {
        thisTrans.DOMove(thisTrans.position + Vector3.up * amount, 0.5f).SetEase(Ease.OutSine);
    }
    public void ResetCameraPosition()
    {
        thisTrans.position = StartPosition;
    }
}
