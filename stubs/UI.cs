// Stand-in for Unity's events and UI (UnityEvent, Canvas, CanvasGroup, Light, Animator, Image, Button,
// Slider, Toggle) and TextMeshPro's text, dropdown and input field. Nothing is drawn; setting a
// control's value raises its onValueChanged only when the value changes, as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
    public class Light : Behaviour { }
    public class Sprite : Object { }

    public class CanvasGroup : Component
    {
        private float a = 1;
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
    }

    public class Animator : Behaviour
    {
        // Host side: every state played, oldest first.
        public List<string> played { get; } = new List<string>();
        public void Play(string stateName) => played.Add(stateName);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        private float min, max = 1, current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value
        {
            get => current;
            set
            {
                float clamped = Mathf.Clamp(value, min, max);
                if (clamped == current) return;
                current = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Toggle : Behaviour
    {
        private bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set
            {
                if (value == on) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get
            {
                if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
                return (RectTransform)transform;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        private int current;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => current;
            set
            {
                // Any int is stored here without being checked against the options, while
                // TextMeshPro's dropdown clamps the value it is given against its option count.
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> options) { foreach (string option in options) this.options.Add(new OptionData(option)); }
        /// <summary>
        /// This does nothing here, while the TextMeshPro dropdown redraws its caption from the
        /// selected option.
        /// </summary>
        public void RefreshShownValue() { }
    }

    public class TMP_InputField : Behaviour
    {
        private string current = "";
        public bool interactable = true;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        public string text
        {
            get => current;
            set
            {
                value ??= "";
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
