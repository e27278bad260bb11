/*
 * Makes the tintable sprites pulse in grey by looping a curve over time, with a pause mode that
 * holds one fixed color. Play snapshots each sprite's color and starts a per-frame coroutine.
 * Suspend and Resume flip a flag that the coroutine reads every frame. ForceResetColor stops the
 * loop and restores the snapshot, and destruction restores it too, so Play must have run before
 * either of them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カラースプライトの色の明るさを変化して、光ってる感じを出す
/// </summary>
public class MoveBlinkEffect : FarmEffectBase
{
    [System.Serializable]
    public class Parameter
    {
        /// <summary>フェードに要する時間</summary>
        public float seconds;

        /// <summary>色の変化曲線（0f-1fのサイクル再生</summary>
        public AnimationCurve grayColorCurve;

        /// <summary>サスペンドカラー</summary>
        public Color suspendColor;
    }

    /// <summary>色を割り当てるべきスプライト</summary>
    List<SpriteRenderer> colorSprites;

    /// <summary>元々の色</summary>
    Dictionary<SpriteRenderer, Color> originalColors;

    /// <summary>
    /// 与えたパラメータで再生する
    /// </summary>
    public void Play(Parameter parameter)
    {
        colorSprites = CollectColorSprites();
        originalColors = colorSprites.ToDictionary(s => s, s => s.color);

        StartCoroutine(AnimationLoop(parameter));
    }

    /// <summary>一時停止中か</summary>
    bool suspend;

    /// <summary>一時停止させる</summary>
    public void Suspend()
    {
        this.suspend = true;
    }

    /// <summary>一時停止を解除させる</summary>
    public void Resume()
    {
        this.suspend = false;
    }

    IEnumerator AnimationLoop(Parameter parameter)
    {
        // Durations under 0.001 fall back to one second, which keeps the division below finite.
        float playSeconds = (parameter.seconds < 0.001f ? 1.0f : parameter.seconds);
        float t = 0.0f;

        while (true)
        {
            yield return null;

            // サスペンド中
            if (suspend)
            {
                // t is not advanced while paused, so the cycle continues from the same point on
                // resume; only the RGB of suspendColor is applied.
                var c = parameter.suspendColor;
                colorSprites.ForEach(s => SetColor(s, c.r, c.g, c.b));
            }
            else
            {
                t += Time.deltaTime / playSeconds;
                // Keeps only the fractional part so the curve replays over 0-1; for example, t =
                // 1.3 becomes 0.3.
                t = t - Mathf.FloorToInt(t);
                float color = parameter.grayColorCurve.Evaluate(t);

                colorSprites.ForEach(s => SetColor(s, color, color, color));
            }
        }
    }

    public void ForceResetColor()
    {
        StopAllCoroutines();
        colorSprites.ForEach(s => {
            // Sprites missing from the snapshot are set to white.
            var originalColor = originalColors.ContainsKey(s) ? originalColors[s] : Color.white;

            SetColor(s, originalColor.r, originalColor.g, originalColor.b);
        });
    }

    void OnDestroy()
    {
        colorSprites.ForEach(s => {
            var originalColor = originalColors.ContainsKey(s) ? originalColors[s] : Color.white;

            SetColor(s, originalColor.r, originalColor.g, originalColor.b);
        });
    }
}
