/*
 * Spawns pooled slices that slide in alternately along X and Z, each yIncr higher than the last.
 * Every spawn raises speed up to a cap, steps the color blend along a random palette path, scores
 * after the first slice and lifts the camera from the fourth. FirstColor must seed the blend
 * before spawning; Reset rewinds state, and the revive path recenters the stack and restarts
 * spawning.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SliceManager : MonoBehaviour
{
    [Header("Slice")]
    public Transform sliceParent;
    public GameObject slice;
    /// <summary>
    /// Height gap between slices and the camera climb per slice; Awake also adds it once to the
    /// base height.
    /// </summary>
    public float yIncr;

    [Header("Speed")]
    public float startSpeed;
    public float incrSpeed;
    public float maxSpeed;

    [HideInInspector]
    public float speed;

    [Header("Colors")]
    public Color[] colors;

    [Header("References")]
    public Ui_Manager uimanager;
    public CameraMovement cameraMovement;
    public CameraAnimations cameraAnimations;

    [Header("Pool")]
    public int startingSlices;

    public Transform LoseSlice { get; set; }

    private List<CustomSlice> slices = new List<CustomSlice>();

    private Vector3 instPos = new Vector3(100, 0, 0);
    private Color firstColor;
    /// <summary>
    /// Palette indices of the current blend; fromColor -1 means blending from firstColor.
    /// </summary>
    private int fromColor;
    private int toColor;
    private float colorT;
    private float colorStep = 0.2f;
    private float yPos = 3.75f;
    private float startYpos;
    private bool moveX = true;

    private int cnt;

    WaitForSeconds delay = new WaitForSeconds(1f);

    void Awake()
    {
        speed = startSpeed;
        // With yIncr 0.5 the first slice spawns at 4.25, which startYpos keeps for Reset.
        yPos += yIncr;
        startYpos = yPos;
        moveX = UnityEngine.Random.Range(0f, 1f) > 0.5f ? true : false;
    }
    void Start()
    {
        // Prewarms the pool with inactive slices; GetNextSlice grows it when they run out.
        for (int i = 0; i < startingSlices; i++)
        {
            GameObject tempGameObject = Instantiate(slice, instPos, Quaternion.identity);
            tempGameObject.transform.parent = sliceParent;
            tempGameObject.SetActive(false);
            slices.Add(new CustomSlice(tempGameObject));
        }
    }
    public void FirstColor(Color color)
    {
        // Starting at 0.2 puts the first slice a fifth of the way toward the target color.
        colorT = colorStep;// 0.2f
        firstColor = color;
        fromColor = -1;
        toColor = UnityEngine.Random.Range(0, colors.Length);
    }
    public void NextSlice(Vector3 scale)
    {
        // With startSpeed 2, incrSpeed 0.5 and maxSpeed 3, successive slices get 2.5, 3, 3.
        speed += incrSpeed;
        if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }

        Vector3 position = Vector3.zero;
        Vector3 dir = Vector3.zero;

        // The slice starts 15 units out on +X or +Z, lined up with SliceMovement.center on the
        // other axis, and moves toward negative X or Z.
        if (moveX)
        {
            position = new Vector3(15f, yPos, SliceMovement.center.z);
            dir = Vector3.left;
        }
        else
        {
            position = new Vector3(SliceMovement.center.x, yPos, 15f);
            dir = Vector3.back;
        }

        CustomSlice tempSlice = GetNextSlice();

        tempSlice.rigidbody.isKinematic = true;

        tempSlice.transform.rotation = Quaternion.identity;
        tempSlice.transform.position = position;
        tempSlice.transform.localScale = scale;

        if (fromColor == -1)
        {
            for (int i = 0; i < tempSlice.renderer.Length; i++)
            {
                tempSlice.renderer[i].material.color = Color.Lerp(firstColor, colors[toColor], colorT);
            }
        }
        else
        {
            for (int i = 0; i < tempSlice.renderer.Length; i++)
            {
                tempSlice.renderer[i].material.color = Color.Lerp(colors[fromColor], colors[toColor], colorT);
            }
        }


        tempSlice.gameobject.SetActive(true);
        tempSlice.sliceMovement.Begin(dir);

        // cnt is 0 only for the first slice after Reset, so that spawn adds no score.
        if (cnt > 0)
        {
            uimanager.IncreaseScore();
        }

        //anapoda alagh
        moveX = !moveX;
        yPos = yPos + yIncr;
        cnt++;

        // cnt is already incremented, so the camera first climbs on the fourth spawn.
        if (cnt >= 4)
        {
            cameraMovement.Climb(yIncr);
        }
        // Slices after FirstColor use 0.2, 0.4, 0.6, 0.8; when the sum reaches 1 it wraps to 0 and
        // the old target becomes the start, so the fade continues without a jump.
        colorT = colorT + colorStep;
        if (colorT >= 1f)
        {
            colorT = 0;
            NextColor();
        }
    }
    private void NextColor()
    {
        // Always picks a target other than fromColor: from 0 it draws from 1 up, from the last
        // index it draws below it, otherwise below or above with even odds. With 5 colors and
        // fromColor 2 the result is 0–1 or 3–4.
        fromColor = toColor;
        if (fromColor == 0)
        {
            toColor = UnityEngine.Random.Range(1, colors.Length);
        }
        else if (fromColor == (colors.Length - 1))
        {
            toColor = UnityEngine.Random.Range(0, colors.Length - 1);
        }
        else
        {
            toColor = UnityEngine.Random.Range(0f, 1f) > 0.5f ? UnityEngine.Random.Range(0, fromColor) : UnityEngine.Random.Range(fromColor + 1, colors.Length);
        }
    }
    private CustomSlice GetNextSlice()
    {
        // Returns the first inactive slice; if all are in use, a new instance is made, appended
        // and returned.
        for (int i = 0; i < slices.Count; i++)
        {
            if (!slices[i].gameobject.activeInHierarchy)
            {
                return slices[i];
            }
        }
        GameObject tempGameObject = Instantiate(slice, instPos, Quaternion.identity);
        tempGameObject.transform.parent = sliceParent;
        slices.Add(new CustomSlice(tempGameObject));
        return slices[slices.Count - 1];
    }
    public void Begin()
    {
        NextSlice(slice.transform.localScale);
    }
    public void Lose()
    {
        uimanager.SaveGameOver();
        uimanager.SetGameOver();
    }
    public void Reset()
    {
        // fromColor and toColor are kept, so unless FirstColor is called again the blend resumes
        // from the current palette pair at 0.
        colorT = 0f;
        speed = startSpeed;
        cnt = 0;
        yPos = startYpos;
        moveX = UnityEngine.Random.Range(0f, 1f) > 0.5f ? true : false;
        SliceMovement.center = Vector3.zero;
        for (int i = 0; i < slices.Count; i++)
        {
            slices[i].gameobject.SetActive(false);
        }
    }
    public void ReviveAnimation()
    {
        // Hides the slice that caused the loss, recenters the spawn line and swaps the game-over
        // panel for the game panel.
        LoseSlice.gameObject.SetActive(false);
        SliceMovement.center = Vector3.zero;
        uimanager.gameOver_Gui.thisPanel.SetActive(false);
        uimanager.game_Gui.thisPanel.SetActive(true);
        uimanager.game_Gui.thisCanvasGroup.alpha = 1;
        uimanager.game_Gui.thisCanvasGroup.interactable = true;
        StopCoroutine("ReviveAnimation_CR");
        StartCoroutine("ReviveAnimation_CR");
    }
    public IEnumerator ReviveAnimation_CR()
    {
        // Slides every active slice to x = z = 0 over one second, keeping its height, then
        // restores the camera size toward targetSize.
        for (int i = 0; i < slices.Count; i++)
        {
            if (slices[i].gameobject.activeInHierarchy == true)
            {
                slices[i].transform.DOMove(
                    new Vector3(0, slices[i].transform.position.y, 0), 1f)
                    .SetEase(Ease.OutSine);
            }
        }
        yield return delay;

        float currentSize = cameraAnimations.targetCamera.orthographicSize;
        float t = 0f;
        float lerpTimeRevive = 1f;
        while (t < 1f)
        {
            t += Time.deltaTime / lerpTimeRevive;
            cameraAnimations.targetCamera.orthographicSize = Mathf.Lerp(currentSize, cameraAnimations.targetSize, t);
            yield return null;
        }

        CustomSlice tempSlice = GetNextSlice();
        tempSlice.rigidbody.isKinematic = true;
        tempSlice.transform.rotation = Quaternion.identity;
        // yPos is the next spawn height, so yPos - yIncr is the last slice's height; the new base
        // pops from zero to 12 × 1.5 × 12 there.
        tempSlice.transform.position = new Vector3(0, yPos - yIncr, 0);
        tempSlice.transform.localScale = Vector3.zero;
        tempSlice.gameobject.SetActive(true);
        tempSlice.transform.DOScale(new Vector3(12f, 1.5f, 12f), 1f).SetEase(Ease.OutElastic);
        // The one-second wait matches the scale tween, so NextSlice receives the finished size.
        yield return delay;
        NextSlice(tempSlice.transform.localScale);
    }
    /// <summary>
    /// Holds a pooled slice's components, looked up once; renderers come from the root if it has
    /// one, otherwise from its children.
    /// </summary>
    public class CustomSlice
    {
        public GameObject gameobject;
        public Transform transform;
        public SliceMovement sliceMovement;
        public MeshRenderer[] renderer;
        public Rigidbody rigidbody;

        public CustomSlice(GameObject gameobject)
        {
            this.gameobject = gameobject;
            this.transform = gameobject.GetComponent<Transform>();
            this.sliceMovement = gameobject.GetComponent<SliceMovement>();
            if (gameobject.GetComponent<MeshRenderer>() != null)
            {
                this.renderer = new MeshRenderer[] { gameobject.GetComponent<MeshRenderer>() };
            }
            else
            {
                this.renderer = gameobject.GetComponentsInChildren<MeshRenderer>();
            }
            this.rigidbody = gameobject.GetComponent<Rigidbody>();
        }
    }
}
