using System;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// Attention effects in unscaled time: pulse scales the object up and back, flash blinks the
    /// alpha of its SpriteRenderers and Graphics down to 0 and back; each cycle lasts duration and
    /// runs times times. Stop, or the end of the effect, restores the original scale and alpha.
    /// </summary>
    public class BaseSimpleEffectsUI : BaseMonoBehaviour
    {
        public enum EffectUIType { pulse, flash }

        const float pulseGrowth = 0.25f;  // pulse peak: 25 % larger

        EffectUIType type;
        float total, duration, time;
        bool running;
        Action onEnd;
        Vector3 scale;
        Component[] parts;
        float[] alphas;

        public void StartEffect(EffectUIType type, int times, float duration)
        {
            Begin(type, times, duration, null);
        }

        // Gets or adds the effect on go and calls onEnd when it finishes.
        public static void StartEffect(GameObject go, EffectUIType type, int times, float duration, Action onEnd)
        {
            BaseSimpleEffectsUI effect = go.GetComponent<BaseSimpleEffectsUI>();
            if (effect == null)
                effect = go.AddComponent<BaseSimpleEffectsUI>();
            effect.Begin(type, times, duration, onEnd);
        }

        // Ends the effect at once, restoring the original look; onEnd is not called.
        public void Stop()
        {
            if (!running)
                return;
            running = false;
            Restore();
        }

        void Begin(EffectUIType type, int times, float duration, Action onEnd)
        {
            Stop();
            this.type = type;
            this.duration = duration;
            this.onEnd = onEnd;
            total = times * duration;
            time = 0f;
            scale = transform.localScale;
            parts = BaseExtensions.ColorParts(gameObject, false);
            alphas = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                alphas[i] = BaseExtensions.GetAlpha(parts[i]);
            running = true;
        }

        void Update()
        {
            if (!running)
                return;
            time += Time.unscaledDeltaTime;
            if (time >= total)
            {
                running = false;
                Restore();
                if (onEnd != null)
                    onEnd();
                return;
            }
            float wave = Mathf.Sin(Mathf.PI * (time % duration) / duration);  // 0 → 1 → 0 in each cycle
            if (type == EffectUIType.pulse)
                transform.localScale = scale * (1f + pulseGrowth * wave);
            else
                for (int i = 0; i < parts.Length; i++)
                    BaseExtensions.SetAlpha(parts[i], alphas[i] * (1f - wave));
        }

        // Deactivated in the middle: the effect ends there without its callback.
        void OnDisable()
        {
            Stop();
        }

        void Restore()
        {
            transform.localScale = scale;
            for (int i = 0; i < parts.Length; i++)
                BaseExtensions.SetAlpha(parts[i], alphas[i]);
        }
    }
}
