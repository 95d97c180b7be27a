/*
 * Sets the scene's look and effects. It picks a color theme and writes it into vertex colors of
 * the background pillars, floor and base, into shared materials and into the slice color seed. It
 * also animates the pillars, a floating 3D text and pooled particles. Awake collects the 'Parent'
 * objects into DefaultGOs before tweening, re-meshing or coloring them, since all of those steps
 * walk that array. The chosen top, bottom and rim colors live in fields so every coloring step
 * reads one theme.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class Gradients_Info
{
    public Color32 topGradient;
    public Color32 bottomGradient;
    public Color32 rimColor;
}
public class Level_Manager : MonoBehaviour
{
    [Header("References")]
    public SliceManager sliceManager;
    public Ui_Manager ui_Manager;

    [Header("GameObjects")]
    public Transform ParentDefaultGOs;
    public Transform DefaultBase;
    public Transform Base;
    public Transform Floor;
    public Mesh TargetMesh;
    public ParticleSystem DiamondParticle;
    public ParticleSystem[] PerfectParticles;
    /// <summary>
    /// Transforms under ParentDefaultGOs whose names contain 'Parent', filled once by
    /// DefaultGOsInitialize.
    /// </summary>
    private Transform[] DefaultGOs;
    [Header("Colors")]
    public Gradients_Info[] Gradients;
    public int defaultIndex;
    /// <summary>
    /// Starts at -1 so the first random theme can never count as a repeat.
    /// </summary>
    private int previousIndex = -1;
    public Material vertexRimColor;
    public Material spriteGradient;
    private Color32 topGradient;
    private Color32 bottomGradient;
    private Color32 rimColor;
    [Header("3D Text")]
    private Transform text3DTransform;
    private Vector3 StartScale;
    private List<Tween> DefaultGOsTweens = new List<Tween>();

    ParticleSystem.Burst burst0 = new ParticleSystem.Burst();
    ParticleSystem.Burst burst1 = new ParticleSystem.Burst();
    ParticleSystem.Burst burst2 = new ParticleSystem.Burst();
    ParticleSystem.Burst burst3 = new ParticleSystem.Burst();
    ParticleSystem.Burst burst4 = new ParticleSystem.Burst();

    private void Awake()
    {
        // vertexRimColor is a shared material, so this tint reaches every renderer using it;
        // OnDisable sets it to grey.
        vertexRimColor.color = new Color32(255, 255, 255, 255);
        SetText3DValues();
        DefaultGOsInitialize();
        DefaultGOsAnimation();
        ParticlesBurstInitialize();
        ui_Manager.PlayersSetUp();
        ui_Manager.LoadSelectedPlayer();
        SetDefaultGOsMesh();
        SetAllDefaultColors();
    }
    private void OnDisable()
    {
        vertexRimColor.color = new Color32(100, 100, 100, 255);
    }
    private void SetText3DValues()
    {
        // FindWithTag finds only active objects, so the tagged text must be active at load; it is
        // hidden right after its scale is stored.
        text3DTransform = GameObject.FindWithTag("Text3D").transform;
        StartScale = text3DTransform.localScale;
        text3DTransform.gameObject.SetActive(false);
    }
    public void Text3DAnimation(Vector3 tempPosition)
    {
        text3DTransform.gameObject.SetActive(true);
        // Stopping by name first makes a new call restart the rise from the new position instead
        // of running two coroutines on the same transform.
        StopCoroutine("Text3DAnimation_CR");
        StartCoroutine("Text3DAnimation_CR", tempPosition);
    }
    /// <summary>
    /// Raises the text 2 units over 0.8 seconds with smoothstep easing, then hides it; at t = 0.5
    /// smoothstep gives 0.5, so the text is 1 unit up. Both ends of the scale lerp are StartScale,
    /// so scale holds steady, and SmoothStep clamps t past 1 so the last frame lands on the target.
    /// </summary>
    IEnumerator Text3DAnimation_CR(Vector3 tempPosition)
    {
        Vector3 startPosition = tempPosition;
        Vector3 targetPosition = tempPosition + new Vector3(0, 2f, 0);
        float t = 0f;
        float lerpDuration = 0.8f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            text3DTransform.position = Vector3.Lerp(startPosition, targetPosition, Mathf.SmoothStep(0f, 1f, t));
            text3DTransform.localScale = Vector3.Lerp(StartScale, StartScale, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
        text3DTransform.gameObject.SetActive(false);
    }
    void DefaultGOsInitialize()
    {
        // GetComponentsInChildren also returns the root's own Transform, so the root is collected
        // too if its name contains 'Parent'. The first pass only counts matches so the array is
        // sized exactly for the second pass.
        Transform[] TempGOs = ParentDefaultGOs.GetComponentsInChildren<Transform>();
        int counter = 0;
        for (int i = 0; i < TempGOs.Length; i++)
        {
            if (TempGOs[i].name.Contains("Parent"))
            {
                counter++;
            }
        }
        DefaultGOs = new Transform[counter];
        int index = 0;
        for (int i = 0; i < TempGOs.Length; i++)
        {
            if (TempGOs[i].name.Contains("Parent"))
            {
                DefaultGOs[index] = TempGOs[i];
                index++;
            }
        }
    }
    void DefaultGOsAnimation()
    {
        DefaultGOsTweens.Clear();
        for (int i = 0; i < DefaultGOs.Length; i++)
        {
            // With even odds each pillar gets a shrink target (0.1–0.8) or a grow target (1.2–1.9)
            // on Y, a duration of 0.4–1.4 seconds, and loops back and forth forever.
            float randomScaleY = 0f;
            if (Random.value <= 0.5f)
            {
                randomScaleY = Random.Range(0.1f, 0.8f);
            }
            else
            {
                randomScaleY = Random.Range(1.2f, 1.9f);
            }
            var tween = DefaultGOs[i].DOScaleY(randomScaleY, Random.value + 0.4f)
                .SetEase(Ease.InOutQuad)
                .SetLoops(-1, LoopType.Yoyo);
            DefaultGOsTweens.Add(tween);
        }
    }
    void SetCircleWaves(GameObject TargetPrefab)
    {
        // Builds a ring of 18 prefab clones under a new 'Wave' object, radius 5.8 around the world
        // origin, 20 degrees apart; for i = 1 that gives x ≈ 1.98 and z ≈ 5.45.
        GameObject ParentWave = new GameObject("Wave");
        float count = 18f;
        for (int i = 0; i < count; i++)
        {
            // Create a new [clone] object on orbit
            GameObject TempWave = Instantiate(TargetPrefab);
            float radius = 5.8f;
            float angle = i * (360) / count;
            float x = radius * Mathf.Sin(angle * Mathf.PI / 180.0f);
            float z = radius * Mathf.Cos(angle * Mathf.PI / 180.0f);
            TempWave.transform.SetParent(ParentWave.transform);
            TempWave.transform.position = new Vector3(x, 0, z) + Vector3.zero;
            TempWave.name = TargetPrefab.name;
        }
    }
    void DefaultGradientColor()
    {
        topGradient = Gradients[defaultIndex].topGradient;
        bottomGradient = Gradients[defaultIndex].bottomGradient;
        rimColor = Gradients[defaultIndex].rimColor;
    }
    void RandomGradientColor()
    {
        // A roll equal to the previous index is shifted by one, down when it is the last index and
        // up otherwise. With 4 themes and previous 3, a roll of 3 becomes 2; a roll of 1 after 1
        // becomes 2.
        int RandomIndex = Random.Range(0, Gradients.Length);
        if (RandomIndex == previousIndex && RandomIndex == 0)
        {
            RandomIndex++;
        }
        else if (RandomIndex == previousIndex && RandomIndex == (Gradients.Length - 1))
        {
            RandomIndex--;
        }
        else if (RandomIndex == previousIndex)
        {
            RandomIndex++;
        }
        previousIndex = RandomIndex;
        topGradient = Gradients[RandomIndex].topGradient;
        bottomGradient = Gradients[RandomIndex].bottomGradient;
        rimColor = Gradients[RandomIndex].rimColor;
    }
    #region Gradient Colors
    void GradientVertexCube(Transform tempTransform)
    {
        // Reading MeshFilter.mesh gives this object its own mesh copy, so the colors do not spread
        // to other objects sharing the asset.
        Mesh m = tempTransform.GetComponentInChildren<MeshFilter>().mesh;
        var vertices = m.vertices;
        var colors = new Color[vertices.Length];

        // The fixed indices 0–23 assume a 24-vertex cube layout; a mesh with fewer vertices throws
        // here, and any extra vertices keep the default clear black.
        colors[4] = topGradient;
        colors[5] = topGradient;
        colors[8] = topGradient;
        colors[9] = topGradient;
        colors[2] = topGradient;
        colors[3] = topGradient;
        colors[0] = bottomGradient;
        colors[1] = bottomGradient;
        colors[10] = topGradient;
        colors[11] = topGradient;
        colors[6] = bottomGradient;
        colors[7] = bottomGradient;
        colors[17] = topGradient;
        colors[18] = topGradient;
        colors[16] = bottomGradient;
        colors[19] = bottomGradient;
        colors[21] = topGradient;
        colors[22] = topGradient;
        colors[20] = bottomGradient;
        colors[23] = bottomGradient;
        colors[12] = bottomGradient;
        colors[13] = bottomGradient;
        colors[14] = bottomGradient;
        colors[15] = bottomGradient;
        m.colors = colors;
    }
    /// <summary>
    /// Splits by local vertex height: y above 0 gets the top color, y at or below 0 the bottom
    /// color, so the split sits at the mesh pivot.
    /// </summary>
    void GradientVertexCylinder(Transform tempTransform)
    {
        Mesh m = tempTransform.GetComponentInChildren<MeshFilter>().mesh;
        var vertices = m.vertices;
        var colors = new Color[vertices.Length];

        // Loop through all vertices on model
        for (int i = 0; i < vertices.Length; i++)
        {
            // Upper vertices get the top gradient color,
            // the others the bottom gradient color
            if (vertices[i].y > 0)
            {
                colors[i] = topGradient;
            }
            else
            {
                colors[i] = bottomGradient;
            }
        }
        m.colors = colors;
    }
    void GradientVertexQuad(Transform tempTransform)
    {
        Mesh m = tempTransform.GetComponentInChildren<MeshFilter>().mesh;
        var vertices = m.vertices;
        var colors = new Color[vertices.Length];

        // Indices 1 and 3 take the top color and 0 and 2 the bottom; the mesh needs at least four
        // vertices.
        colors[1] = topGradient;
        colors[3] = topGradient;
        colors[0] = bottomGradient;
        colors[2] = bottomGradient;
        m.colors = colors;
    }
    #endregion

    void SetCubesGradient()
    {
        for (int i = 0; i < DefaultGOs.Length; i++)
        {
            GradientVertexCube(DefaultGOs[i]);
        }
    }
    void SetCylindersGradient()
    {
        for (int i = 0; i < DefaultGOs.Length; i++)
        {
            GradientVertexCylinder(DefaultGOs[i]);
        }
    }
    /// <summary>
    /// The theme fields are set first because every later step reads them. Base is tinted through
    /// its material instead of vertex colors, and FirstColor restarts the slice color blend from
    /// the top color.
    /// </summary>
    public void SetAllDefaultColors()
    {
        DefaultGradientColor();
        SetCylindersGradient();
        GradientVertexCylinder(DefaultBase);
        GradientVertexQuad(Floor);
        Base.GetComponent<MeshRenderer>().material.color = topGradient;
        sliceManager.FirstColor(topGradient);
        vertexRimColor.SetColor("_RimColor", rimColor);
        spriteGradient.SetColor("_ColorTop", topGradient);
        spriteGradient.SetColor("_ColorBottom", bottomGradient);
    }
    /// <summary>
    /// Same pipeline as SetAllDefaultColors, but the theme comes from RandomGradientColor, so
    /// consecutive calls avoid the previous index.
    /// </summary>
    public void SetAllRandomColors()
    {
        RandomGradientColor();
        SetCylindersGradient();
        GradientVertexCylinder(DefaultBase);
        GradientVertexQuad(Floor);
        Base.GetComponent<MeshRenderer>().material.color = topGradient;
        sliceManager.FirstColor(topGradient);
        vertexRimColor.SetColor("_RimColor", rimColor);
        spriteGradient.SetColor("_ColorTop", topGradient);
        spriteGradient.SetColor("_ColorBottom", bottomGradient);
    }
    public void DiamondParticlePlay(Vector3 tempPosition)
    {
        DiamondParticle.transform.position = tempPosition;
        DiamondParticle.Play();
    }
    void ParticlesBurstInitialize()
    {
        // Each burst emits exactly 50 particles, since min and max are equal, at 0, 0.1, 0.2, 0.3
        // and 0.4 seconds.
        int count = 50;
        short minCount = (short)count;
        short maxCount = (short)count;
        float offset = 0.1f;
        burst0.time = 0 + (offset * 0);
        burst0.minCount = minCount;
        burst0.maxCount = maxCount;

        burst1.time = 0 + (offset * 1);
        burst1.minCount = minCount;
        burst1.maxCount = maxCount;

        burst2.time = 0 + (offset * 2);
        burst2.minCount = minCount;
        burst2.maxCount = maxCount;

        burst3.time = 0 + (offset * 3);
        burst3.minCount = minCount;
        burst3.maxCount = maxCount;

        burst4.time = 0 + (offset * 4);
        burst4.minCount = minCount;
        burst4.maxCount = maxCount;
    }
    /// <summary>
    /// Returns the first N bursts for N from 1 to 4; any other value, including 0 or negative,
    /// gives all five. A counter of 3 yields 150 particles over 0.2 seconds.
    /// </summary>
    ParticleSystem.Burst[] SetBurstsArray(int counter)
    {
        if (counter == 1)
        {
            return new ParticleSystem.Burst[] { burst0 };
        }
        else if (counter == 2)
        {
            return new ParticleSystem.Burst[] { burst0, burst1 };
        }
        else if (counter == 3)
        {
            return new ParticleSystem.Burst[] { burst0, burst1, burst2 };
        }
        else if (counter == 4)
        {
            return new ParticleSystem.Burst[] { burst0, burst1, burst2, burst3 };
        }
        else
        {
            return new ParticleSystem.Burst[] { burst0, burst1, burst2, burst3, burst4 };
        }
    }
    /// <summary>
    /// Takes the first particle object inactive in the hierarchy; objects stay active after
    /// playing, so one is free again only once deactivated. If none is free, all are switched off
    /// and index 0 is reused, so the array needs at least one entry.
    /// </summary>
    public void PlayFirstAvailableParticle(Vector3 position, float radius, int perfectCounter, Color32 startColor)
    {
        bool allActive = true;
        for (int i = 0; i < PerfectParticles.Length; i++)
        {
            if (PerfectParticles[i].gameObject.activeInHierarchy == false)
            {
                // Module structs are handles onto the system, so writing through this local copy
                // changes the particle system itself.
                ParticleSystem.ShapeModule shape = PerfectParticles[i].shape;
                shape.radius = radius;

                ParticleSystem.EmissionModule emission = PerfectParticles[i].emission;
                emission.SetBursts(SetBurstsArray(perfectCounter));

                PerfectParticles[i].startColor = startColor;

                PerfectParticles[i].gameObject.SetActive(true);
                PerfectParticles[i].transform.position = position;
                PerfectParticles[i].Play();
                allActive = false;
                break;
            }
        }
        if (allActive == true)
        {
            for (int i = 0; i < PerfectParticles.Length; i++)
            {
                PerfectParticles[i].gameObject.SetActive(false);
            }

            ParticleSystem.ShapeModule shape = PerfectParticles[0].shape;
            shape.radius = radius;

            PerfectParticles[0].emission.SetBursts(SetBurstsArray(perfectCounter));
            PerfectParticles[0].startColor = startColor;

            PerfectParticles[0].gameObject.SetActive(true);
            PerfectParticles[0].transform.position = position;
            PerfectParticles[0].Play();
        }
    }
    public void SetDefaultGOsMesh()
    {
        // Puts TargetMesh on both bases and on the first child of every DefaultGOs entry, so each
        // entry needs a child with a MeshFilter. Awake runs this before coloring so vertex colors
        // land on the new mesh.
        DefaultBase.GetComponent<MeshFilter>().mesh = TargetMesh;
        Base.GetComponent<MeshFilter>().mesh = TargetMesh;
        for (int i = 0; i < DefaultGOs.Length; i++)
        {
            DefaultGOs[i].GetChild(0).GetComponent<MeshFilter>().mesh = TargetMesh;
        }
    }
}
