/*
 * Places a ParticleSystem among UI widgets so its particles draw at this widget's place in the
 * panel's render order. On enable, a coroutine moves the object tree onto the parent panel's
 * layer, then gives the particle renderer its own copy of the material carrying the render queue
 * of this widget's draw call. OnUpdate reapplies the queue whenever the draw call's queue changes.
 * OnDisable restores the original material and destroys the copy. OnFill supplies one zero-alpha
 * quad, so the widget has geometry to batch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CLogger = Calsatro.Logger.Logger;

[ExecuteInEditMode]
[RequireComponent(typeof(ParticleSystem))]
public class UIEffectEmitterWidget : UIWidget
{
    private UIPanel parentPanel;
    private ParticleSystem particle;
    private Material effectMaterial;
    private GameObject effectGO;
    private bool m_bRegMaterial;
    private int renderQueue;
    private Material queueMaterial;
    bool isSetPanelLayer;

    protected void OnRender()
    {
        CLogger.LogError(this.name);
    }
    override protected void Awake()
    {
        base.Awake();

        parentPanel = GetComponentInParent<UIPanel>();

        isSetPanelLayer = false;
        effectGO = gameObject;
        particle = GetComponent<ParticleSystem>();
        // sharedMaterial is the asset shared by every renderer that uses it; the render queue is
        // set later on a copy used only by this renderer.
        effectMaterial = particle.GetComponent<Renderer>().sharedMaterial;
    }


    IEnumerator PlayEffect()
    {
        // yield return 0 waits one frame, once; the draw call may still be null afterwards.
        if (drawCall == null)
            yield return 0;

        yield return new WaitForSeconds(0.01f);
        
        if (!isSetPanelLayer)
        {
            RecursiveChangeLayer(effectGO);
        }

        OnSetEffectMatsToDrawCall();

        yield return new WaitForSeconds(0.1f);

        effectGO.SetActive(true);
    }
    void RecursiveChangeLayer(GameObject go)
    {
        // Without a panel, the layer is left unchanged and isSetPanelLayer stays false, so the
        // next enable tries again.
        if (null == parentPanel)
        {
            parentPanel = GetComponentInParent<UIPanel>();
            if(null == parentPanel)
            {
                CLogger.LogError("[UIEffectEmitterWidget/RecursiveChangeLayer]panel not found");
            }
            return;
        }
        isSetPanelLayer = true;

        go.layer = parentPanel.gameObject.layer;

        int iCount = go.transform.childCount;

        for (int i = 0; i < iCount; ++i )
        {
            Transform child = go.transform.GetChild(i);

            RecursiveChangeLayer(child.gameObject);
        }
    }
    void OnSetEffectMatsToDrawCall()
    {
        if (!m_bRegMaterial)
        {
            // This is set before registering, so the block runs once per enable; OnEnable clears
            // it.
            m_bRegMaterial = true;

            RegisterEffectMaterial();

           if (drawCall != null)
            {
                // The draw call's base material is the shared original, not the copy that carries
                // the queue.
                drawCall.baseMaterial = effectMaterial;
            }
        }
    }

    public void RegisterEffectMaterial()
    {
        RecursiveGetEffectMaterial(effectGO);
    }

    void RecursiveGetEffectMaterial(GameObject go)
    {
        if (drawCall!=null)
        {
            renderQueue = drawCall.renderQueue;
            Renderer effectRenderer = particle.GetComponent<Renderer>();
            // The copy is made once per enable, because OnDisable destroys it and clears
            // queueMaterial; later calls only update its render queue.
            if (queueMaterial == null)
            {
                queueMaterial = new Material(effectMaterial);
                effectRenderer.sharedMaterial = queueMaterial;
            }
            effectRenderer.sharedMaterial.renderQueue = renderQueue;
        }

    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (drawCall != null)
        {
            // renderQueue holds the last queue applied, so a changed draw-call queue is reapplied
            // on the next update; pressing Z also forces a reapply.
            if(renderQueue != drawCall.renderQueue)
            {
                RegisterEffectMaterial();
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                RegisterEffectMaterial();
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        m_bRegMaterial = false;

        StartCoroutine("PlayEffect");
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        StopAllCoroutines();
        // The shared material goes back onto the renderer before the copy is destroyed, so the
        // renderer always keeps a material.
        if (queueMaterial != null)
        {
            particle.GetComponent<Renderer>().sharedMaterial = effectMaterial;
            Destroy(queueMaterial);
            queueMaterial = null;
        }

    }
    public override Material material
    {
        get
        {
            return effectMaterial;
        }
    }

    public override void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
    {
        // v is the alpha given to all four vertices.
        var v = 0f;

        var vertex4D = drawingDimensions;
        // Corners run bottom-left, top-left, top-right, bottom-right from drawingDimensions (left,
        // bottom, right, top), with UVs covering the full 0 to 1 range in the same order.
        verts.Add(new Vector3(vertex4D.x, vertex4D.y));
        verts.Add(new Vector3(vertex4D.x, vertex4D.w));
        verts.Add(new Vector3(vertex4D.z, vertex4D.w));
        verts.Add(new Vector3(vertex4D.z, vertex4D.y));

        var UVRect4D = new Vector4(0, 0, 1, 1);
        uvs.Add(new Vector2(UVRect4D.x, UVRect4D.y));
        uvs.Add(new Vector2(UVRect4D.x, UVRect4D.w));
        uvs.Add(new Vector2(UVRect4D.z, UVRect4D.w));
        uvs.Add(new Vector2(UVRect4D.z, UVRect4D.y));

        var col = color;
        col.a = v;
        Color32 c32 = col;
        cols.Add(c32);
        cols.Add(c32);
        cols.Add(c32);
        cols.Add(c32);
    }
}
