/*
 * Plays a short tap effect on the direct children of this object, driving their x scale and sprite
 * color from two curves over a normalized time. Play stores the parameters and starts the loop;
 * when the loop ends, or Destroy is called, Clear sets every target to the curves' end values and
 * empties the collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TapVibrateEffect : FarmEffectBase
{
    [Serializable]
    public class Parameter
    {
        /// <summary>
        /// Duration of one run; values below 0.001 fall back to one second.
        /// </summary>
        public float seconds;
        public AnimationCurve scaleCurve;
        public AnimationCurve colorCurve;
    }

    Parameter parameter;
    Dictionary<Transform, Vector3> scaleTransforms = new Dictionary<Transform, Vector3>();
    List<SpriteRenderer> colorSprites = new List<SpriteRenderer>();

    public void Play(Parameter parameter, Action onFinish)
    {
        this.parameter = parameter;
        StartCoroutine(AnimationLoop(onFinish));
    }

    IEnumerator AnimationLoop(Action onFinish)
    {
        scaleTransforms = CollectScaleTransform();
        colorSprites = CollectColorSprites();

        var playSeconds = (0.001f <= parameter.seconds ? parameter.seconds : 1f);
        var t = 0f;
        while (t < 1f)
        {
            // Waiting one frame first means the first evaluation already has time advanced.
            yield return 0;

            // At 0.5 seconds and 60 frames per second, t gains about 0.033 a frame, so a run takes
            // about 30 frames.
            t += Time.deltaTime / playSeconds;
            // Clamping ensures the last frame evaluates the curves exactly at 1.
            t = Mathf.Clamp01(t);

            var scale = parameter.scaleCurve.Evaluate(t);
            var color = parameter.colorCurve.Evaluate(t);
            foreach (var kv in scaleTransforms)
            {
                SetScale(kv, scale);
            }
            colorSprites.ForEach(s => SetColor(s, color, color, color));
        }

        Clear();
        if (onFinish != null)
        {
            onFinish();
        }
    }

    void Clear()
    {
        // The parameter check covers Destroy being called before any Play.
        if (parameter != null && 0 < scaleTransforms.Count)
        {
            var scale = parameter.scaleCurve.Evaluate(1f);
            foreach (var kv in scaleTransforms)
            {
                SetScale(kv, scale);
            }
        }
        scaleTransforms.Clear();

        if (parameter != null && 0 < colorSprites.Count)
        {
            var color = parameter.colorCurve.Evaluate(1f);
            colorSprites.ForEach(s => SetColor(s, color, color, color));
        }
        colorSprites.Clear();
    }

    Dictionary<Transform, Vector3> CollectScaleTransform()
    {
        var transforms = new Dictionary<Transform, Vector3>();

        // Enumerating a Transform yields only its direct children, each stored with its scale at
        // the start.
        foreach (var t in this.transform)
        {
            var tr = (t as Transform);
            if (tr == null) continue;
            transforms.Add(tr, tr.localScale);
        }

        return transforms;
    }

    void SetScale(KeyValuePair<Transform, Vector3> kv, float scale)
    {
        var tr = kv.Key;
        if (tr == null)
        {
            return;
        }
        // Only x is scaled from the stored original, so (2, 1, 1) with 0.5 gives (1, 1, 1).
        tr.localScale = Vector3.Scale(kv.Value, new Vector3(scale, 1f, 1f));
    }

    /// <summary>
    /// インスタンスを削除する。
    /// </summary>
    public void Destroy()
    {
        Clear();
        // This overload removes only this component, after targets are set to their end state.
        Destroy(this);
    }
}
