/*
 * Makes a map prop tip over the first time a player's collider enters its trigger. On that hit it
 * creates an empty container at the prop's collider centre, flattened to y = 0, aims the
 * container's forward along the prop's up axis (flipped to face the player's side), swaps in the
 * replacement meshes and reparents the prop under the container. It then adds a copy of this
 * component to the container, and that copy rotates the container toward the target pose each
 * fixed step, then destroys it. The file also declares delegate types and the enums used by map
 * effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace EffectTools.Common
{
    /// <summary>
    /// Inside EffectTools.Common, code that names Action or Func resolves to these delegates rather
    /// than to the System ones.
    /// </summary>
    public delegate void Action<T, T2>(T t1, T2 t2);

    public delegate void Action<T, T2, T3>(T t1, T2 t2, T3 t3);

    public delegate void Action<T, T2, T3, T4>(T t1, T2 t2, T3 t3, T4 t4);

    public delegate void Action();

    public delegate TResult Func<TResult>();

    public delegate TResult Func<T, TResult>(T arg);

    public delegate TResult Func<T1, T2, TResult>(T1 arg1, T2 arg2);

    public delegate TResult Func<T1, T2, T3, TResult>(T1 arg1, T2 arg2, T3 arg3);

    public delegate TResult Func<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
}

public enum MapItemPhysicMatMode
{
    None,
    Wood,
    Metal
}

public enum MapItemEffMode
{
    None,
    Disappear,
    Falldown,
    Freese
}

public enum QualityRequired
{
    Low = 1,
    Good = 3,
    Best = 5,
}

[AddComponentMenu("Tank/MapEffect/MapFalldownNotAlongDirectionItem")]
[ExecuteInEditMode]
public class MapFalldownNotAlongDirectionItem : MapEffBase
{
    /// <summary>
    /// Makes the trigger fire only once, and is copied to the container's component so it ignores
    /// triggers too.
    /// </summary>
    bool _isHited = false;

    public List<Mesh> meshs;
    public float FalldownSpeedPerSeccond = 90f;
    public float DestroyTimeAfterFalldown = 5f;
    private GameObject _mapFallDownItemContainer;

    private void OnTriggerEnter(Collider c)
    {
        if (!_isHited && IsPlayer != null && c != null && IsPlayer(c))
        {
            _isHited = true;
            Vector3 colliderPos = c.transform.position;
            // Zeroing y on both points keeps the facing test below horizontal.
            colliderPos.y = 0;
            Vector3 thisPos = collider.bounds.center;
            thisPos.y = 0;

            _mapFallDownItemContainer = new GameObject();
            _mapFallDownItemContainer.transform.parent = transform.parent;
            _mapFallDownItemContainer.transform.position = thisPos;
            _mapFallDownItemContainer.transform.localScale = Vector3.one;
            _mapFallDownItemContainer.transform.rotation = Quaternion.LookRotation(transform.up);

            Vector3 from = colliderPos - thisPos;
            float dot = Vector3.Dot(from, _mapFallDownItemContainer.transform.forward);
            // If the container faces away from the collider, it is turned around. For example,
            // with the collider at (2,0,0), the centre at (0,0,0) and forward (-1,0,0), the dot is
            // -2, so forward becomes (1,0,0).
            if (dot < 0)
            {
                _mapFallDownItemContainer.transform.rotation = Quaternion.LookRotation(-_mapFallDownItemContainer.transform.forward);
            }


            // A freshly created GameObject has no BoxCollider, so one is added here and then left
            // disabled.
            BoxCollider boxCollider = _mapFallDownItemContainer.GetComponent<BoxCollider>();
            if (!boxCollider)
            {
                boxCollider = _mapFallDownItemContainer.AddComponent<BoxCollider>();
            }
            boxCollider.enabled = false;
            MeshFilter[] meshFilters = transform.GetComponents<MeshFilter>();
            for (int i = 0; i < meshFilters.Length; i++)
            {
                MeshFilter meshFilter = meshFilters[i];
                // Meshes are matched to filters by index, and filters beyond the list keep their
                // current mesh.
                if (meshs != null && i < meshs.Count)
                {
                    meshFilter.mesh = meshs[i];
                }
            }

            // Reparenting makes the prop turn with the container about the container's
            // ground-level pivot.
            transform.parent = _mapFallDownItemContainer.transform;

            // The target pose points the container's forward at world up, with its up opposite to
            // its current forward.
            Quaternion toRotation = Quaternion.LookRotation(Vector3.up, -_mapFallDownItemContainer.transform.forward);
            falldown(toRotation);
        }
    }

    /// <summary>
    /// The coroutine is started on the container's component, so the fall is driven from the
    /// container object.
    /// </summary>
    private void falldown(Quaternion toRotation)
    {
        PlayEffect();

        if (_mapFallDownItemContainer)
        {
            MapFalldownNotAlongDirectionItem mapItemFalldown = _mapFallDownItemContainer.GetComponent<MapFalldownNotAlongDirectionItem>();
            if (!mapItemFalldown)
            {
                mapItemFalldown = _mapFallDownItemContainer.AddComponent<MapFalldownNotAlongDirectionItem>();
            }

            mapItemFalldown.DestroyTimeAfterFalldown = DestroyTimeAfterFalldown;
            mapItemFalldown.EffOnHitPref = EffOnHitPref;
            mapItemFalldown.FalldownSpeedPerSeccond = FalldownSpeedPerSeccond;
            mapItemFalldown.MapItemSoundEffMode = MapItemSoundEffMode;
            mapItemFalldown._isHited = _isHited;
            mapItemFalldown.StartCoroutine(mapItemFalldown.beginFallDown(toRotation));
        }
    }

    public override MapItemEffMode GetMapItemEffMode()
    {
        return MapItemEffMode.Falldown;
    }

    IEnumerator beginFallDown(Quaternion toRotation)
    {
        while (true)
        {
            // Each step turns by speed × fixedDeltaTime degrees. At 90 and 0.02 that is 1.8° per
            // step, so a 90° fall takes 50 steps.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, toRotation, FalldownSpeedPerSeccond * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();

            // RotateTowards lands exactly on the target, so this check ends the loop.
            if (transform.rotation == toRotation)
            {
                if (DestroyTimeAfterFalldown > 0)
                {
                    // Destroying the container also destroys the reparented prop under it.
                    Destroy(gameObject, DestroyTimeAfterFalldown);
                }
                else
                {
                    Destroy(gameObject);
                }
                yield return new WaitForFixedUpdate();
                break;
            }
        }
    }
}
