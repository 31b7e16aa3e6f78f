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
        /// <summary>
        /// Counts of leaderboard showings, shares and opened links already printed. Phone prints
        /// only what came after them, so each event appears on one screen.
        /// </summary>
        static int leaderboardsSeen, sharesSeen, urlsSeen;

        // What the phone showed over the game since the last screen: the leaderboard, the share
        // sheet, a link opened in the browser or store.
        static void Phone(StringBuilder sb)
        {
            // The leaderboard line appears once when the shown count has grown since the last
            // screen, however many times it was shown in between, and it lists every best score.
            if (UnityEngine.SocialPlatforms.Local.LeaderboardUIShownCount > leaderboardsSeen)
                sb.AppendLine("[Leaderboard] " + string.Join(", ", UnityEngine.SocialPlatforms.Local.BestScores.Select(p => p.Key + ": best " + p.Value)));
            foreach (var share in NativeShare.Shares.Skip(sharesSeen)) sb.AppendLine("[Share] " + share.body + " " + share.url + " " + share.filePath);
            foreach (var url in Engine.OpenedUrls.Skip(urlsSeen)) sb.AppendLine("[Opened] " + url);
            // The counters move to the current totals only after printing, so two Print calls in a
            // row show the phone events on the first screen only.
            leaderboardsSeen = UnityEngine.SocialPlatforms.Local.LeaderboardUIShownCount;
            sharesSeen = NativeShare.Shares.Count;
            urlsSeen = Engine.OpenedUrls.Count;
        }

        // A button's label, printed with the button.
        static Text shownLabel;

        /// <summary>
        /// Builds the screen top down: the state header with the time, the world line while a run
        /// is on, each active panel, the cross-promo popup, then phone events. Every call also
        /// advances the phone counters.
        /// </summary>
        public static string Print()
        {
            var sb = new StringBuilder();
            // Time has one decimal in the invariant culture, so 12.34 seconds reads "t=12.3s"
            // whatever the machine's locale.
            sb.AppendLine("== " + GameManager.currentGameState + "  t=" + Time.time.ToString("F1", CultureInfo.InvariantCulture) + "s");
            if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss, GameState.Paused, GameState.GameOver)) World(sb);
            var panels = PanelManager.Instance.panels;
            for (int i = 0; i < panels.Length; i++)
            {
                // A panel object that appears again later in the array is printed only at its
                // first index. The header's PanelID comes from the index, not from the object.
                if (!panels[i].activeInHierarchy || Array.IndexOf(panels, panels[i]) < i) continue;
                sb.AppendLine("[" + (PanelID)i + "]");
                // The whole panel array goes down with the panel so that a panel nested inside
                // another is not printed twice.
                Print(panels[i], sb, panels);
            }
            CrossPromo(sb, panels);
            Phone(sb);
            return sb.ToString();
        }

        // The cross-promo popup, on its own canvas over the panels: its open windows and the promo
        // images they show; a promo button, whose handler the code sets, is tapped as Name/Button.Press.
        static void CrossPromo(StringBuilder sb, GameObject[] panels)
        {
            var popup = CrossPromoPopUp.instance;
            if (popup == null) return;
            // The three window fields are private, so they are read by name through SceneKit.Get.
            // Only windows active in the hierarchy are kept.
            var open = new[] { "tripleWindow", "panelWindow", "iconWindow" }.Select(f => (GameObject)SceneKit.Get(popup, f)).Where(w => w.activeInHierarchy).ToList();
            if (open.Count > 0) sb.AppendLine("[CrossPromo]");
            foreach (var window in open) Print(window, sb, panels, true);
        }

        static void Print(GameObject go, StringBuilder sb, GameObject[] panels, bool promo = false)
        {
            // Returning here hides an inactive object's whole subtree, since the recursion never
            // reaches its children.
            if (!go.activeInHierarchy) return;
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                // The label is the first non-empty Text on the button or in its children, so a
                // button with only empty texts prints without a quoted label.
                var label = go.GetComponentsInChildren<Text>().FirstOrDefault(t => t.text.Length > 0);
                sb.Append("  button " + go.name + (label == null ? "" : " \"" + label.text + "\""));
                // Each persistent listener prints as "tap Class.Method arg". A GameObject target
                // is prefixed with its name. A component target gets its object's name only when
                // Scene.Find, given that class and method, would pick a different component, so
                // the printed name always leads back to this one.
                foreach (var call in button.onClick.m_PersistentCalls)
                    sb.Append(" (tap " + (call.m_Target is GameObject g ? g.name + "/" : call.m_Target is Component c && Scene.Find(c.GetType().Name, call.m_MethodName) != c ? c.gameObject.name + "/" : "")
                        + call.m_Target.GetType().Name + "." + call.m_MethodName + (call.m_Argument == null ? "" : " " + call.m_Argument) + ")");
                // A promo button with no persistent listener still prints a tap, named as the
                // object and Button.Press.
                if (promo && button.onClick.m_PersistentCalls.Count == 0)
                    sb.Append(" (tap " + go.name + "/Button.Press)");
                sb.AppendLine(button.interactable ? "" : " [disabled]");
                // Remembered so the component loop below skips this Text when the recursion
                // reaches it, printing the label once with its button. It stays set until the next
                // button, or null if that button has no label.
                shownLabel = label;
            }
            // Each component prints at most one line, from the first branch it matches. Newlines
            // in a Text become " / ". A slider reads like "3 of 10". A filled image shows its fill
            // as a percent, so 0.25 prints "25%".
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Text text && text.enabled && text.text.Length > 0 && text != shownLabel) sb.AppendLine("  " + go.name + ": " + text.text.Replace("\n", " / "));
                else if (c is TMPro.TextMeshProUGUI tmp && tmp.text.Length > 0) sb.AppendLine("  " + go.name + ": " + tmp.text);
                else if (c is Slider slider) sb.AppendLine("  " + go.name + ": " + Num(slider.value) + " of " + Num(slider.maxValue));
                else if (c is Image image && image.enabled && image.type == Image.Type.Filled) sb.AppendLine("  " + go.name + ": " + Num(image.fillAmount * 100f) + "%");
                else if (promo && c is Image picture && picture.enabled && picture.sprite) sb.AppendLine("  " + go.name + ": " + picture.sprite.name);
                else if (promo && c is RawImage sheet && sheet.enabled && sheet.texture) sb.AppendLine("  " + go.name + ": " + sheet.texture.name + " (animated)");
            }
            // Children that are themselves panels are skipped here and printed by the panel loop
            // under their own header.
            foreach (Transform child in go.transform)
                if (Array.IndexOf(panels, child.gameObject) < 0) Print(child.gameObject, sb, panels, promo);
        }

        // What the 3D view shows: where the player is and heads, the torch, and what is ahead.
        static void World(StringBuilder sb)
        {
            var player = Player.Instance;
            var node = player.GetNodePositon();
            // The distance is floored to whole metres, so z 12.7 prints "12m".
            sb.Append("world: " + Mathf.FloorToInt(node.z) + "m");
            if (player.artParent)
            {
                // DeltaAngle maps the 0–360 Euler yaw into −180..180, so a yaw of 350 prints
                // "heading -10°".
                float heading = Mathf.DeltaAngle(0f, player.artParent.rotationNode.localEulerAngles.y);
                // Battery is 100 × torchTimer / (torchOnTime × BatteryLifeMultiplier), rounded. A
                // timer of 5 with an on-time of 10 and a multiplier of 2 prints 25%.
                sb.Append(", heading " + Mathf.RoundToInt(heading) + "°, torch " + (player.artParent.TorchOn ? "on" : "off")
                    + ", battery " + Mathf.RoundToInt(100f * player.torchTimer / (DesignManager.Instance.torchOnTime * player.upgradeSystem.BatteryLifeMultiplier)) + "%");
                if (PowerupManager.Instance.currentActivePowerup != PowerUpType.None) sb.Append(", powerup " + PowerupManager.Instance.currentActivePowerup);
            }
            // Only the first Miniboss that FindObjectOfType returns is reported, and its distance
            // is taken along z from the player's node.
            var boss = UnityEngine.Object.FindObjectOfType<Miniboss>();
            if (boss) sb.Append(", miniboss " + Num(boss.transform.position.z - node.z) + "m ahead");
            if (GameManager.IsCurrentGameState(GameState.MiniBoss)) sb.Append(", waves passed " + MinibossManager.wavesPassed);
            // The death marker is a public field, while the highscore marker is a private field
            // read through SceneKit.Get. Either is skipped when missing or destroyed, and each
            // shows its TextMeshPro text.
            foreach (var (kind, marker) in new[] { ("death", GameManager.Instance.currentDeathMarker), ("highscore", (GameObject)SceneKit.Get(GameManager.Instance, "currentHighscoreMarker")) })
                if (marker) sb.Append(", " + kind + " marker \"" + marker.GetComponent<TMPro.TextMeshPro>().text + "\" " + Num(marker.transform.position.z - node.z) + "m ahead");
            sb.AppendLine();
            // Where(e => e) uses Unity's object-to-bool test to drop destroyed enemies. Positions
            // are relative to the player's node, and the enemy state is a private field read by
            // reflection.
            foreach (var enemy in EnemyManager.Instance.activeEnemies.Where(e => e))
                sb.AppendLine("  " + enemy.type + " " + Num(enemy.position.z - node.z) + "m ahead, " + Num(enemy.position.x - node.x) + "m across, "
                    + SceneKit.Get(enemy, "currentEnemyState"));
            // An item with ChestLogic prints as Chest. Any other item is named by its Powerup's
            // type.
            foreach (var item in PowerupManager.Instance.activeSpecialItems.Where(i => i))
                sb.AppendLine("  " + (item.GetComponent<ChestLogic>() ? "Chest" : item.GetComponent<Powerup>().powerupType + " powerup") + " "
                    + Num(item.transform.position.z - node.z) + "m ahead, " + Num(item.transform.position.x - node.x) + "m across");
        }

        /// <summary>
        /// Prints up to two decimals, dropping trailing zeros, in the invariant culture: 3.456
        /// gives "3.46", 2.0 gives "2" and 0.5 gives "0.5".
        /// </summary>
        static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
    }
}
