// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, Slider, InputField and Dropdown (Unity UI, not rebuilt): they keep their state; Toggle, Slider and Dropdown fire onValueChanged on a change as Unity does.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {}
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> {}
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_IsOn;
		public bool isOn {
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> {}
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		float m_Value;
		public float value {
			get { return m_Value; }
			// Unlike Unity's Slider, this one has no min or max and no whole-number rounding, so a
			// value of 5 is kept as 5. Unity clamps it to maxValue, which defaults to 1.
			set { if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Selectable {
		public string text { get; set; } = "";
	}

	public class Dropdown : Selectable {
		public class OptionData {
			public string text { get; set; }
		}
		public class DropdownEvent : UnityEvent<int> {}
		public Text captionText;
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		List<OptionData> m_Options = new List<OptionData>();
		public List<OptionData> options {
			get { return m_Options; }
			set { m_Options = value; RefreshShownValue(); }
		}
		int m_Value;
		public int value {
			get { return m_Value; }
			set {
				if (value == m_Value || m_Options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}
		public void RefreshShownValue() {
			OptionData d = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
			if (captionText != null) captionText.text = d != null && d.text != null ? d.text : "";
		}
		public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
	}
}
