/*
 * Shows the game-over screen when the player's character dies. SetupUI subscribes ShowWithScore to
 * the death event; ShowWithScore writes the score and switches the death GameplayToggle on.
 */
using Jallatia.Autobahn.Generic;
using TMPro;

namespace Jallatia.Autobahn.UI
{
    public class GameOverUIController : UIControllerBehaviour
    {
        public TextMeshProUGUI Score;
        public Player Player;

        public GameplayToggle DeathGameplayToggle;

        public void ShowWithScore(int score)
        {
            Score.text = $"Score: {score}";
            DeathGameplayToggle.Set(true);
        }

        protected override void SetupUI()
        {
            Player.Character.OnDeath.AddListener(ShowWithScore);
        }
    }
}
