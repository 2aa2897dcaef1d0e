/*
 * Shows a cooldown ring that hovers above a rider. Create instantiates the prefab under the root
 * canvas and attaches this component, and Awake then hides it and caches both cameras. Show
 * restarts the fade-in and the linear ring fill, then fades out once the fill completes.
 * LateUpdate moves the indicator over the target each frame, or forces it invisible once the
 * target is destroyed or its HP drops to zero or below. The lazy accessors cache components of
 * this object and of its descendant named value.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AttackCooldownTips : MonoBehaviour
{
    #region Module

    /// <summary>
    /// Unity's overloaded null test also treats a destroyed object as missing, so the accessors
    /// fetch again in that case.
    /// </summary>
    private GameObject mAttackCooldownTips;
    public GameObject ccAttackCooldownTips
    {
        get
        {
            if (!mAttackCooldownTips)
            {
                mAttackCooldownTips = gameObject;
            }
            return mAttackCooldownTips;
        }
    }
    private Transform mAttackCooldownTipsTransform;
    public Transform ccAttackCooldownTipsTransform
    {
        get
        {
            if (!mAttackCooldownTipsTransform)
            {
                mAttackCooldownTipsTransform = ccAttackCooldownTips.transform;
            }
            return mAttackCooldownTipsTransform;
        }
    }

    private RectTransform mAttackCooldownTips_RectTransform;
    public RectTransform ccAttackCooldownTips_RectTransform
    {
        get
        {
            if (mAttackCooldownTips_RectTransform == null)
            {
                mAttackCooldownTips_RectTransform = ccAttackCooldownTips.GetComponent<RectTransform>();
            }
            return mAttackCooldownTips_RectTransform;
        }
    }

    private CanvasRenderer mAttackCooldownTips_CanvasRenderer;
    public CanvasRenderer ccAttackCooldownTips_CanvasRenderer
    {
        get
        {
            if (mAttackCooldownTips_CanvasRenderer == null)
            {
                mAttackCooldownTips_CanvasRenderer = ccAttackCooldownTips.GetComponent<CanvasRenderer>();
            }
            return mAttackCooldownTips_CanvasRenderer;
        }
    }

    private Image mAttackCooldownTips_Image;
    public Image ccAttackCooldownTips_Image
    {
        get
        {
            if (mAttackCooldownTips_Image == null)
            {
                mAttackCooldownTips_Image = ccAttackCooldownTips.GetComponent<Image>();
            }
            return mAttackCooldownTips_Image;
        }
    }

    private CanvasGroup mAttackCooldownTips_CanvasGroup;
    public CanvasGroup ccAttackCooldownTips_CanvasGroup
    {
        get
        {
            if (mAttackCooldownTips_CanvasGroup == null)
            {
                mAttackCooldownTips_CanvasGroup = ccAttackCooldownTips.GetComponent<CanvasGroup>();
            }
            return mAttackCooldownTips_CanvasGroup;
        }
    }
    private GameObject mvalue;
    public GameObject ccvalue
    {
        get
        {
            if (!mvalue)
            {
                // The prefab needs a descendant named value. If none is found, the field stays
                // null, the search repeats on every access, and the accessors below cannot reach
                // its components.
                mvalue = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "value");
            }
            return mvalue;
        }
    }
    private Transform mvalueTransform;
    public Transform ccvalueTransform
    {
        get
        {
            if (!mvalueTransform)
            {
                mvalueTransform = ccvalue.transform;
            }
            return mvalueTransform;
        }
    }

    private RectTransform mvalue_RectTransform;
    public RectTransform ccvalue_RectTransform
    {
        get
        {
            if (mvalue_RectTransform == null)
            {
                mvalue_RectTransform = ccvalue.GetComponent<RectTransform>();
            }
            return mvalue_RectTransform;
        }
    }

    private CanvasRenderer mvalue_CanvasRenderer;
    public CanvasRenderer ccvalue_CanvasRenderer
    {
        get
        {
            if (mvalue_CanvasRenderer == null)
            {
                mvalue_CanvasRenderer = ccvalue.GetComponent<CanvasRenderer>();
            }
            return mvalue_CanvasRenderer;
        }
    }

    private Image mvalue_Image;
    public Image ccvalue_Image
    {
        get
        {
            if (mvalue_Image == null)
            {
                mvalue_Image = ccvalue.GetComponent<Image>();
            }
            return mvalue_Image;
        }
    }
    #endregion

    /// <summary>
    /// The component is added at runtime rather than taken from the prefab. Setting it as first
    /// sibling draws it behind later siblings of the root canvas.
    /// </summary>
    public static AttackCooldownTips Create()
    {
        var tips = YHUtils.Instantiate("UI/Prefabs/AttackCooldownTips", YHUtils.RootCanvas.transform).AddComponent<AttackCooldownTips>();
        tips.transform.SetAsFirstSibling();
        return tips;
    }

    void Awake()
    {
        // Starts invisible so nothing shows before the first Show.
        ccAttackCooldownTips_CanvasGroup.alpha = 0;

        // Needs a camera tagged MainCamera when Awake runs, because it is cached only once.
        mMainCamera = Camera.main;
        mUICamera = YHUtils.RootCanvas.worldCamera;
    }

    private Motorcycle mTarget;
    /// <summary>
    /// Calling Show again restarts the indicator. DOKill stops the old fade and fill, so an earlier
    /// fill's OnComplete cannot fade out the new one. For example, with cd = 3 the ring fills from
    /// 0 to 1 over 3 s while a 0.15 s fade-in runs, then fades out over 0.15 s.
    /// </summary>
    public void Show(float cd, Motorcycle target)
    {
        mTarget = target;
        ccAttackCooldownTips_CanvasGroup.DOKill();
        ccAttackCooldownTips_CanvasGroup.alpha = 0;
        ccAttackCooldownTips_CanvasGroup.DOFade(1, 0.15f).SetEase(Ease.Linear);

        ccvalue_Image.DOKill();
        ccvalue_Image.fillAmount = 0;
        ccvalue_Image.DOFillAmount(1, cd).SetEase(Ease.Linear).OnComplete(() =>
            {
                ccAttackCooldownTips_CanvasGroup.DOFade(0, 0.15f).SetEase(Ease.Linear);
            });

    }

    Camera mMainCamera;
    Camera mUICamera;
    /// <summary>
    /// Runs after Update, so it uses the rider's position for the current frame.
    /// </summary>
    private void LateUpdate()
    {
        if (mTarget && mTarget.HP > 0)
        {
            // The anchor is 2.3 world units above the rider. Setting z to 5 places the converted
            // point 5 units in front of the UI camera.
            var pos = mMainCamera.WorldToScreenPoint(mTarget.transform.position + new Vector3(0, 2.3f, 0));
            pos.z = 5;
            transform.position = mUICamera.ScreenToWorldPoint(pos);
        }
        else
        {
            // Applied every frame with no live target, and the running tweens are not killed here.
            ccAttackCooldownTips_CanvasGroup.alpha = 0;
        }
    }
}
