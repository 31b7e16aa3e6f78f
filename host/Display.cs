// The screen, as text: the game state, then each active panel (in PanelID order) with the
// texts, values and buttons it shows; a button names the handler that `tap` calls.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    static class Display
    {
        public static string Print()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== " + GameManager.currentGameState + "  t=" + Time.time.ToString("F1", CultureInfo.InvariantCulture) + "s");
            var panels = PanelManager.Instance.panels;
            for (int i = 0; i < panels.Length; i++)
            {
                if (!panels[i].activeInHierarchy || Array.IndexOf(panels, panels[i]) < i) continue;
                sb.AppendLine("[" + (PanelID)i + "]");
                Print(panels[i], sb, panels);
            }
            return sb.ToString();
        }

        static void Print(GameObject go, StringBuilder sb, GameObject[] panels)
        {
            if (!go.activeInHierarchy) return;
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                var label = go.GetComponentsInChildren<Text>().Select(t => t.text).FirstOrDefault(t => t.Length > 0);
                sb.Append("  button " + go.name + (label == null ? "" : " \"" + label + "\""));
                foreach (var call in button.onClick.m_PersistentCalls)
                    sb.Append(" (tap " + call.m_Target.GetType().Name + "." + call.m_MethodName + (call.m_Argument == null ? "" : " " + call.m_Argument) + ")");
                sb.AppendLine(button.interactable ? "" : " [disabled]");
                return;
            }
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Text text && text.enabled && text.text.Length > 0) sb.AppendLine("  " + go.name + ": " + text.text.Replace("\n", " / "));
                else if (c is TMPro.TextMeshProUGUI tmp && tmp.text.Length > 0) sb.AppendLine("  " + go.name + ": " + tmp.text);
                else if (c is Slider slider) sb.AppendLine("  " + go.name + ": " + Num(slider.value) + " of " + Num(slider.maxValue));
                else if (c is Image image && image.enabled && image.type == Image.Type.Filled) sb.AppendLine("  " + go.name + ": " + Num(image.fillAmount * 100f) + "%");
            }
            foreach (Transform child in go.transform)
                if (Array.IndexOf(panels, child.gameObject) < 0) Print(child.gameObject, sb, panels);
        }

        static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
    }
}
