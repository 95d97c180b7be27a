/*
 * Moves a slice to and fro until a mouse press, then places it against the last placed slice. A
 * full miss releases it and reports the loss, and a near hit snaps it on and triggers the level
 * and UI effects. Any other hit cuts the overhang off as a separate falling copy. Begin must run
 * first, and the static center and streak, shared by every slice, carry each placement over to the
 * next.
 */
using UnityEngine;

public class SliceMovement : MonoBehaviour
{
    public static Vector3 center;
    /// <summary>
    /// Counts perfect placements in a row across all slices. A cut or a miss resets it, and it is
    /// passed to the particle call.
    /// </summary>
    private static int perfectCounter;

    [Header("References")]
    public SliceManager sliceManager;
    public Level_Manager level_Manager;
    public Ui_Manager ui_Manager;

    [Header("Perfect")]
    public float perfectTolerance = 0.3f;

    private Vector3 dir;
    private float edge;
    private bool moving;

    public void Begin(Vector3 dir)
    {
        this.dir = dir;
        // edge is the start's projection mirrored about the origin. A start at -5 along dir gives
        // edge 5, so the slice turns on reaching +5.
        edge = -Vector3.Dot(transform.position, dir);
        moving = true;
    }

    void Update()
    {
        if (!moving)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Place();
            return;
        }
        transform.position += dir * sliceManager.speed * Time.deltaTime;
        //at the far side and again at the start it turns back
        if (Vector3.Dot(transform.position, dir) >= edge)
        {
            dir = -dir;
        }
    }

    void Place()
    {
        moving = false;
        Vector3 axis = new Vector3(Mathf.Abs(dir.x), 0, Mathf.Abs(dir.z));
        Vector3 position = transform.position;
        Vector3 scale = transform.localScale;
        // Taking the absolute axis keeps the offset's sign in world terms. offset is the signed
        // distance from the last center along that axis, and size is the slice's extent there. For
        // example, size 2 with offset 0.5 keeps 1.5.
        float offset = Vector3.Dot(position - center, axis);
        float size = Vector3.Dot(scale, axis);

        if (Mathf.Abs(offset) >= size)
        {
            perfectCounter = 0;
            GetComponent<Rigidbody>().isKinematic = false;
            sliceManager.LoseSlice = transform;
            sliceManager.Lose();
            return;
        }

        if (Mathf.Abs(offset) <= perfectTolerance)
        {
            perfectCounter++;
            // Snaps exactly onto the last center, so a perfect hit never shrinks the slice.
            transform.position = position - axis * offset;
            level_Manager.PlayFirstAvailableParticle(transform.position, Mathf.Max(scale.x, scale.z) / 2f, perfectCounter, GetComponentInChildren<MeshRenderer>().material.color);
            ui_Manager.IncreaseConsumables();
            level_Manager.DiamondParticlePlay(transform.position);
            level_Manager.Text3DAnimation(transform.position);
        }
        else
        {
            perfectCounter = 0;
            float kept = size - Mathf.Abs(offset);
            //the overhang falls off as its own piece
            GameObject piece = Instantiate(gameObject);
            piece.transform.localScale = scale - axis * kept;
            // The overhang gets the cut width (2 − 1.5 = 0.5) and sits 0.75 outward, on the
            // offset's side. The kept part then shifts 0.25 back so it covers only the overlap.
            piece.transform.position = position + axis * (Mathf.Sign(offset) * kept / 2f);
            piece.GetComponent<Rigidbody>().isKinematic = false;

            transform.localScale = scale - axis * Mathf.Abs(offset);
            transform.position = position - axis * (offset / 2f);
        }

        // Stored before NextSlice so the next slice is measured against this one's center and gets
        // its trimmed scale.
        center = new Vector3(transform.position.x, 0, transform.position.z);
        sliceManager.NextSlice(transform.localScale);
    }
}
