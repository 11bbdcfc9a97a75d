/*
 * Shows which of six achievements are unlocked in a text field when its button is clicked. SetupUI
 * can wire OnClick to the Button on the same object. OnClick reads each achievement's Current flag
 * from the SteamAchievements singleton and passes it to Write along with a name, an unlocked text
 * and a locked hint. Write appends one coloured line per achievement.
 */
using System.Text;
using JetBrains.Annotations;
using Jallatia.Autobahn.Steam;
using TMPro;

namespace Jallatia.Autobahn.UI
{
    public class ButtonAchievementsUIController : UIControllerBehaviour
    {
        /// <summary>
        /// When false, SetupUI registers no click listener, so OnClick has to be hooked up some
        /// other way, such as in the inspector.
        /// </summary>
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
            Write(sb, achievements.PlayedTutorial.Current,
                "The wise one", "Played the tutorial!", "Time to give the game a spin"
            );
            Write(sb, achievements.MoreThan100Score.Current,
                "Amateur bank robber", "Reached more than 100 score!", "Try escaping from the police for a while"
            );
            Write(sb, achievements.MoreThan1000Score.Current,
                "Making a fool of the police", "Reached more than 1000 score!", "The police won't go easy on you"
            );
            Write(sb, achievements.MoreThan10000Score.Current,
                "Most wanted", "Reached more than 10000 score!", "Elude the police for as long as you can..."
            );
            Write(sb, achievements.ReachedMaxSpeed.Current,
                "Gotta go fast", "Reached the maximum possible running speed!",
                "Escaping is easier the faster you are"
            );
            Write(sb, achievements.VisitedAllSections.Current,
                "Globetrotter", "Visited all different environments!", "Time for some sightseeing"
            );
            // The text is replaced on every click rather than appended to, so repeated clicks
            // never stack up lines.
            Text.text = $"{sb}";
        }

        private void Write(StringBuilder sb, bool state, string aName, string unlocked, string locked)
        {
            // The colour tag wraps only the name. A locked entry such as state false renders as
            // '<color=red>Most wanted:</color> Elude the police for as long as you can...'.
            var col = state ? "green" : "red";
            sb.AppendLine($"<color={col}>{aName}:</color> {(state ? unlocked : locked)}");
        }
    }
}
