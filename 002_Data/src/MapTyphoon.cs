/*
 * Shows one typhoon on the map. Apply moves it along its TyphoonCurve and scales its root so that
 * a radius of 256 gives scale 1. Appear and Disappear fire the animator triggers, and Disappear
 * returns a promise that resolves once the object is hidden.
 */
using UnityEngine;
using Model;
using System;
using UniPromise;
using UniRx;

public class MapTyphoon : WorldMapObject
{
    private static readonly int BaseRadius = 256;

    [SerializeField] private Animator animator;
    [SerializeField] private Transform root;

    private TyphoonCurve curve;
    
    public void Initialize(TyphoonCurve curve)
    {
        this.curve = curve;
    }

    public void Apply(float progress)
    {
        Position = curve.Evalute(progress);
        // For example, a radius of 128 gives a scale of 0.5.
        root.localScale = Vector2.one * (curve.Radius(progress)/(float)BaseRadius);
    }

    public void Appear()
    {
        gameObject.SetActive(true);
        if (gameObject.activeInHierarchy) {
            animator.SetTrigger("appear");
        }
    }

    public Promise<Unit> Disappear()
    {
        // An inactive object is hidden at once and returns a resolved promise. Otherwise the
        // object hides after 0.3 s, and that delay ends with this component.
        if (gameObject.activeInHierarchy) {
            var deferred = new Deferred<Unit>();
            animator.SetTrigger("disappear");
            Observable.Return(1).Delay(TimeSpan.FromSeconds(0.3)).Subscribe(_ =>
            {
                gameObject.SetActive(false);
                deferred.Resolve(Unit.Default);
            }).AddTo(this);
            return deferred;
        }
        else {
            gameObject.SetActive(false);
            return new ResolvedPromise<Unit>(Unit.Default);
        }
    }
}
