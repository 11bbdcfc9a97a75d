/*
 * Writes the player's lifetime stats into a text field when its button is clicked. Each value
 * comes from the Current property of a stat on the SteamAchievements singleton. Each stat becomes
 * one line with a blue label.
 */
using System.Text;
using JetBrains.Annotations;
using Jallatia.Autobahn.Steam;
using TMPro;

namespace Jallatia.Autobahn.UI
{
    public class ButtonStatsUIController : UIControllerBehaviour
    {
        public bool AddListener = true;
        public TMP_Text Text;

        protected override void SetupUI()
        {
            base.SetupUI();
            if (AddListener)
                GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
        }

        [UsedImplicitly]
        public void OnClick()
        {
            var achievements = SteamAchievements.Instance;
            var sb = new StringBuilder();
            sb.AppendLine($"<color=blue>Highscore:</color> {achievements.Highscore.Current}");
            sb.AppendLine($"<color=blue>Total deaths:</color> {achievements.Deaths.Current}");
            // Without a precision, the F specifier uses the culture's default number of decimal
            // digits. Under the invariant culture, 1234.5 prints as '1234.50m'.
            sb.AppendLine($"<color=blue>Total distance travelled:</color> { achievements.DistanceTravelled.Current:F}m");
            sb.AppendLine(
                $"<color=blue>Total vehicles destroyed by the police:</color> {achievements.VehiclesDestroyedByPolice.Current}"
            );
            sb.AppendLine(
                $"<color=blue>Total vehicles destroyed by boosting:</color> {achievements.VehiclesDestroyedByBoost.Current}"
            );
            sb.AppendLine($"<color=blue>Total items picked up:</color> {achievements.ItemsPickedUp.Current}");
            // Interpolating the builder calls its ToString, and the previous text is fully
            // replaced.
            Text.text = $"{sb}";
        }
    }
}
