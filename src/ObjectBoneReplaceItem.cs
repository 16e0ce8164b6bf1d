/*
 * Caches the SpriteAnimation and SpriteRenderer found in its children the first time Start runs,
 * guarded by isInited.
 */
using EasyMotion2D;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 스킬 이펙트의 교체 가능 리소스에 붙는 스크립트.
/// 현재는 하드코드임.
/// </summary>
 
public class ObjectBoneReplaceItem : MonoBehaviour
{
    private SpriteAnimation boneAnimation;
    private SpriteRenderer boneRenderer;
    private bool isInited;

    [SerializeField]
    private List<NameStringPair> replacingNames;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        if (isInited)
            return;

        isInited = true;

        boneAnimation = GetComponentInChildren<SpriteAnimation>();
        boneRenderer = GetComponentInChildren<SpriteRenderer>();
        Replace();
    }

    private void Replace()
    {
        // Init returns at once here because isInited is already set before Replace is first
        // called, so Init and Replace do not recurse.
        Init();
    }
}
