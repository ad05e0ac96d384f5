/*
 * Shows a war machine's damage in five stages, one per impact. NextImpact counts impacts and runs
 * the matching stage. Each stage turns listed GameObjects on or off, sets blend-shape weights, or
 * raises one of three colour floats on the shared material to 0.7. OnEnable returns the counter,
 * blend shapes, colour floats and default objects to their starting state, and the stages assume
 * they run in order from there.
 */
using UnityEngine;

public class WarmachineDestruction : MonoBehaviour
{
    const float maxValue = .7f;

    public GameObject[] defaultActivation;
    public GameObject[] defaultDeactivation;

    public GameObject[] stage2Deactivation;

    public GameObject[] stage3Activation;
    public GameObject[] stage3Deactivation;

    public GameObject[] stage4Activation;
    public GameObject[] stage4Deactivation;

    public GameObject[] stage5Deactivation;

    // Mesh renderers
    public SkinnedMeshRenderer cageRenderer;
    public SkinnedMeshRenderer frontBumpRenderer;
    public SkinnedMeshRenderer skullRenderer;
    public SkinnedMeshRenderer leftShieldRenderer;

    const string redPropertyName = "_Red";
    const string greenPropertyName = "_Green";
    const string bluePropertyName = "_Blue";

    private MaterialPropertyBlock propertyBlock;

    private SkinnedMeshRenderer skinnedMeshRenderer;

    private int impactCount = 0;

    internal void NextImpact()
    {
        impactCount++;
        switch (impactCount)
        {
            case 1: Stage1(); break;
            case 2: Stage2(); break;
            case 3: Stage3(); break;
            case 4: Stage4(); break;
            case 5: Stage5(); break;
            // A sixth or later impact only logs; the model stays at stage 5.
            default: Debug.Log("Impact out of bounds"); break;
        }
    }

    /// <summary>
    /// Takes the first SkinnedMeshRenderer on this object or its children; Awake runs before
    /// OnEnable, so the renderer is set before the reset.
    /// </summary>
    private void Awake()
    {
        // Cache variables
        skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
    }

    private void OnEnable()
    {
        impactCount = 0;
        cageRenderer.SetBlendShapeWeight(0, 100);
        frontBumpRenderer.SetBlendShapeWeight(0, 100);
        leftShieldRenderer.SetBlendShapeWeight(0, 100);

        // sharedMaterial is the material asset itself, so these writes reach every renderer that
        // uses it.
        skinnedMeshRenderer.sharedMaterial.SetFloat(redPropertyName, 0);
        skinnedMeshRenderer.sharedMaterial.SetFloat(greenPropertyName, 0);
        skinnedMeshRenderer.sharedMaterial.SetFloat(bluePropertyName, 0);

        for (int i = 0; i < defaultDeactivation.Length; i++)
            defaultDeactivation[i].SetActive(false);

        for (int i = 0; i < defaultActivation.Length; i++)
            defaultActivation[i].SetActive(true);

    }

    public void Stage1()
    {
        // Stage 1 only raises red; by stage 4, red, green and blue are all at 0.7.
        skinnedMeshRenderer.sharedMaterial.SetFloat(redPropertyName, maxValue);
    }

    public void Stage2()
    {
        for (int i = 0; i < stage2Deactivation.Length; i++)
            stage2Deactivation[i].SetActive(false);

        leftShieldRenderer.SetBlendShapeWeight(0, 100);

        cageRenderer.SetBlendShapeWeight(0, 100);
    }

    public void Stage3()
    {
        for (int i = 0; i < stage3Activation.Length; i++)
            stage3Activation[i].SetActive(true);

        for (int i = 0; i < stage3Deactivation.Length; i++)
            stage3Deactivation[i].SetActive(false);

        skullRenderer.SetBlendShapeWeight(0, 100);

        skinnedMeshRenderer.sharedMaterial.SetFloat(greenPropertyName, maxValue);
    }

    public void Stage4()
    {
        for (int i = 0; i < stage4Activation.Length; i++)
            stage4Activation[i].SetActive(true);

        for (int i = 0; i < stage4Deactivation.Length; i++)
            stage4Deactivation[i].SetActive(false);

        // The skull blend shapes are used one at a time: stage 3 sets shape 0, stage 4 swaps to
        // shape 1, and stage 5 swaps to shape 2.
        skullRenderer.SetBlendShapeWeight(0, 0);
        skullRenderer.SetBlendShapeWeight(1, 100);

        skinnedMeshRenderer.sharedMaterial.SetFloat(bluePropertyName, maxValue);
    }

    public void Stage5()
    {
        skullRenderer.SetBlendShapeWeight(1, 0);
        skullRenderer.SetBlendShapeWeight(2, 100);

        for (int i = 0; i < stage5Deactivation.Length; i++)
            stage5Deactivation[i].SetActive(false);
    }
}
