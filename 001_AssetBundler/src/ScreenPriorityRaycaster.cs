/*
 * Picks one hit under a screen point, favouring the object whose components report the highest
 * raycast priority. With UsePhysics2D on and an orthographic camera, a 2D point query runs first;
 * if it finds nothing, a 3D ray or sphere cast follows. Hits are sorted by a priority each object
 * computes from the full list of hit objects, and the first is returned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("FingerGestures/Customs/Components/Screen Priority Raycaster")]
public class ScreenPriorityRaycaster : ScreenRaycaster
{
    protected override bool Raycast(Camera cam, Vector2 screenPos, out ScreenRaycastData hitData)
    {
        hitData = default(ScreenRaycastData);

        var ray = cam.ScreenPointToRay(screenPos);

        bool hit = false;

        if (UsePhysics2D && cam.orthographic)
        {
            // A zero direction makes this a point query at the ray origin; the inverted mask tests
            // every layer except the ignored ones.
            var hits2D = Physics2D.RaycastAll(ray.origin, Vector2.zero, Mathf.Infinity, ~(int)IgnoreLayerMask);
            // Keeps only entries that actually carry a collider.
            var hits2DList = new List<RaycastHit2D>(Array.FindAll(hits2D, r => r.collider));
            if (hits2DList.Count > 0)
            {
                var hitObjs = new List<GameObject>();
                foreach (var r in hits2DList) hitObjs.Add(r.collider.gameObject);
                // Sorts by descending priority; List.Sort is unstable, so hits with equal priority
                // come out in no set order.
                hits2DList.Sort((l, r) => Compare(l.collider.gameObject, r.collider.gameObject, hitObjs));

                hitData.Hit2D = hits2DList[0];
                hitData.Is2D = true;

                hit = true;
            }
        }

        if (!hit)
        {
            hitData.Is2D = false;

            RaycastHit[] hits3D;
            if (RayThickness > 0.0f)
                hits3D = Physics.SphereCastAll(ray, 0.5f * RayThickness, Mathf.Infinity, ~(int)IgnoreLayerMask);
            else
                hits3D = Physics.RaycastAll(ray, Mathf.Infinity, ~(int)IgnoreLayerMask);

            var hits3DList = new List<RaycastHit>(Array.FindAll(hits3D, r => r.collider));
            if (hits3DList.Count > 0)
            {
                var hitObjs = new List<GameObject>();
                foreach (var r in hits3DList) hitObjs.Add(r.collider.gameObject);
                hits3DList.Sort((l, r) => Compare(l.collider.gameObject, r.collider.gameObject, hitObjs));

                hitData.Hit3D = hits3DList[0];

                hit = true;
            }
        }

        return hit;
    }

    int Compare(GameObject left, GameObject right, List<GameObject> hitObjs)
    {
        int leftHitPrio = GetPriority(left,  hitObjs);
        int rightHitPrio = GetPriority(right, hitObjs);

        if (leftHitPrio > rightHitPrio)
            return -1;
        if (leftHitPrio < rightHitPrio)
            return 1;

        return 0;
    }


    int GetPriority(GameObject gameObj, List<GameObject> hitObjs)
    {
        // Objects with no IRaycasterPriority component keep int.MinValue and sort last.
        var priority = int.MinValue;
      
        var behaviors = gameObj.GetComponents<MonoBehaviour>();
        foreach (var b in behaviors)
        {
            var raycasterHitPriority = b as IRaycasterPriority;

            if (raycasterHitPriority == null)
                continue;
            // With several priority components, the highest value wins.
            priority = Mathf.Max(priority, raycasterHitPriority.RaycastPriority(hitObjs));

        }
        return priority;
    }

    void VizualiseRay(bool didHit, Ray ray, ScreenRaycastData hitData)
    {
        Vector3 hitPoint;
        Color rayColor;

        if (didHit)
        {
            hitPoint = hitData.Hit3D.point;
            rayColor = Color.green;

            if (hitData.Is2D)
            {
                hitPoint = hitData.Hit2D.point;
                // A 2D hit point has no depth, so the hit object's z is used.
                hitPoint.z = hitData.GameObject.transform.position.z;
            }
        }
        else
        {
            // On a miss, the line runs 9999 units along the ray.
            hitPoint = ray.origin + ray.direction * 9999.0f;
            rayColor = Color.red;
        }

        Debug.DrawLine(ray.origin, hitPoint, rayColor, 0.5f);
    }
}
