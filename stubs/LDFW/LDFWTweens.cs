// Stand-in for the LDFW tween framework (LDFW.Tweener): the kinds of component tween, each writing its value to one property.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LDFW.Tweener
{
    public class LDFWTweenPosition : LDFWTweenBase
    {
        protected override void Apply(Vector3 value, float progress)
        {
            Target.localPosition = value;
        }
    }

    public class LDFWTweenWorldPosition : LDFWTweenBase
    {
        protected override void Apply(Vector3 value, float progress)
        {
            Target.position = value;
        }
    }

    // Euler angles are interpolated as numbers, so 0 to 36000 turns a hundred times.
    public class LDFWTweenRotation : LDFWTweenBase
    {
        protected override void Apply(Vector3 value, float progress)
        {
            Target.localEulerAngles = value;
        }
    }

    public class LDFWTweenWorldRotation : LDFWTweenBase
    {
        protected override void Apply(Vector3 value, float progress)
        {
            Target.eulerAngles = value;
        }
    }

    public class LDFWTweenScale : LDFWTweenBase
    {
        protected override void Apply(Vector3 value, float progress)
        {
            Target.localScale = value;
        }
    }

    public class LDFWTweenUIAnchoredPosition : LDFWTweenBase
    {
        protected override void Apply(Vector3 value, float progress)
        {
            RectTransform rect = Target as RectTransform;
            if (rect != null)
            {
                rect.anchoredPosition = value;
            }
        }
    }

    // x drives the LayoutElement's preferred width.
    public class LDFWTweenLayoutElement : LDFWTweenBase
    {
        protected override void Apply(Vector3 value, float progress)
        {
            LayoutElement element = Target.GetComponent<LayoutElement>();
            if (element != null)
            {
                element.preferredWidth = value.x;
            }
        }
    }

    // Colour on a 0..255 scale: rgb from the from/to values, alpha from alphaFromValue/alphaToValue.
    // With useShader the colour goes to the material property shaderColorKey; otherwise to the UI graphic,
    // the sprite, or the material's main colour of the target.
    public class LDFWTweenColor : LDFWTweenBase
    {
        public bool useShader;
        public string shaderColorKey = "_Color";
        public float alphaFromValue = 255f;
        public float alphaToValue = 255f;
        public Renderer rendererTarget;

        public new LDFWTweenBase Init(Vector3 from, Vector3 to, float duration, float delay = 0f, bool interrupted = true)
        {
            return base.Init(from, to, duration, delay, interrupted);
        }

        // rgba given together (0..255).
        public LDFWTweenBase Init(Vector4 from, Vector4 to, float duration, float delay, bool interrupted)
        {
            alphaFromValue = from.w;
            alphaToValue = to.w;
            return base.Init(from, to, duration, delay, interrupted);
        }

        public LDFWTweenBase InitAutoDestroyGO(Vector4 from, Vector4 to, float duration, float delay, bool interrupted)
        {
            alphaFromValue = from.w;
            alphaToValue = to.w;
            return base.InitAutoDestroyGO(from, to, duration, delay, interrupted);
        }

        protected override void Apply(Vector3 value, float progress)
        {
            Color c = new Color(value.x / 255f, value.y / 255f, value.z / 255f, (alphaFromValue + (alphaToValue - alphaFromValue) * progress) / 255f);
            Renderer r = TargetRenderer(rendererTarget);
            if (useShader)
            {
                if (r != null)
                {
                    r.material.SetColor(shaderColorKey, c);
                }
                return;
            }
            Graphic graphic = Target.GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = c;
            }
            else if (r is SpriteRenderer sprite)
            {
                sprite.color = c;
            }
            else if (r != null)
            {
                r.material.color = c;
            }
        }
    }

    // x drives the float property shaderFloatKey of the renderer's material.
    public class LDFWTweenMaterialFloat : LDFWTweenBase
    {
        public string shaderFloatKey;
        public Renderer rendererTarget;

        // Sets the property key; the tween waits for Play or is driven by hand.
        public LDFWTweenBase Init(Vector3 from, Vector3 to, float duration, float delay, string floatKey)
        {
            shaderFloatKey = floatKey;
            return Init(from, to, duration, delay, false);
        }

        protected override void Apply(Vector3 value, float progress)
        {
            Renderer r = TargetRenderer(rendererTarget);
            if (r != null && !string.IsNullOrEmpty(shaderFloatKey))
            {
                r.material.SetFloat(shaderFloatKey, value.x);
            }
        }
    }

    // x is the alpha factor of materialColor, written as the material's main colour.
    public class LDFWTweenMaterialColorAlpha : LDFWTweenBase
    {
        public Color materialColor = Color.white;

        protected override void Apply(Vector3 value, float progress)
        {
            Renderer r = TargetRenderer(null);
            if (r != null)
            {
                r.material.color = new Color(materialColor.r, materialColor.g, materialColor.b, materialColor.a * value.x);
            }
        }
    }

    // x and y are the tiling of the material's main texture.
    public class LDFWTweenUV : LDFWTweenBase
    {
        protected override void Apply(Vector3 value, float progress)
        {
            Renderer r = TargetRenderer(null);
            if (r != null)
            {
                r.material.mainTextureScale = value;
            }
        }
    }

    // A timeline: drives nothing, fires each event once per run when the progress reaches its fraction.
    public class LDFWTweenEmpty : LDFWTweenBase
    {
        LDFWTweenEmptyEvent[] events = new LDFWTweenEmptyEvent[0];
        bool[] fired = new bool[0];

        public LDFWTweenBase Init(float duration, float delay, params LDFWTweenEmptyEvent[] targetEvents)
        {
            SetTargetEventList(targetEvents);
            return Init(Vector3.zero, Vector3.zero, duration, delay, true);
        }

        public LDFWTweenBase Init(float duration, float delay, LDFWTweenEmptyEvent event0, LDFWTweenEmptyEvent event1, LDFWTweenEmptyEvent event2, bool interrupted)
        {
            SetTargetEventList(new[] { event0, event1, event2 });
            return Init(Vector3.zero, Vector3.zero, duration, delay, interrupted);
        }

        public void SetTargetEventList(LDFWTweenEmptyEvent[] targetEvents)
        {
            events = targetEvents ?? new LDFWTweenEmptyEvent[0];
            fired = new bool[events.Length];
        }

        protected override void OnRunStart()
        {
            fired = new bool[events.Length];
        }

        protected override void Apply(Vector3 value, float progress)
        {
        }

        protected override void OnAdvanced(float progress)
        {
            for (int i = 0; i < events.Length; i++)
            {
                if (!fired[i] && events[i] != null && events[i].percentage <= progress)
                {
                    fired[i] = true;
                    events[i].tweenEvent?.Invoke();
                }
            }
        }
    }

    public class LDFWTweenEmptyEvent
    {
        public float percentage;
        public Action tweenEvent;

        public LDFWTweenEmptyEvent(float percentage, Action tweenEvent)
        {
            this.percentage = percentage;
            this.tweenEvent = tweenEvent;
        }
    }
}
