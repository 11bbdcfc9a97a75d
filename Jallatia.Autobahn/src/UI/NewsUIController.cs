/*
 * Plays news episodes as a scrolling ticker. SetupUI subscribes to the show's OnAirEpisode, and
 * each episode joins its stories into one string, sizes the text to fit and turns the news toggle
 * on. Update then slides the text left at TickerSpeed. Once it has moved by its own preferred
 * width, the toggle is turned off and the episode's Finished event fires.
 */
using System.Linq;
using JetBrains.Annotations;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.News;
using TMPro;
using UnityEngine;

namespace Jallatia.Autobahn.UI
{
    public class NewsUIController : UIControllerBehaviour
    {
        public NewsShow Show;
        public float TickerSpeed;
        public GameplayToggle NewsGameplayToggle;
        public TextMeshProUGUI NewsText;

        private float _tickerWidth;
        private float _tickerProgress;
        /// <summary>
        /// Null when no episode is running; clearing it after use means Finished fires at most once
        /// per episode.
        /// </summary>
        [CanBeNull] private NewsShow.NewsContext _newsContext;

        protected override void SetupUI()
        {
            Show.OnAirEpisode.AddListener(OnAirEpisode);
        }

        private void Update()
        {
            _tickerProgress += TickerSpeed * Time.deltaTime;
            var localPosition = NewsText.rectTransform.localPosition;
            localPosition.x = -_tickerProgress;
            NewsText.rectTransform.localPosition = localPosition;
            // The ticker is done once the text has been shifted left by its full preferred width.
            if (_tickerProgress >= _tickerWidth)
            {
                NewsGameplayToggle.Set(false);
                _newsContext?.Finished.Invoke();
                _newsContext = null;
            }
        }

        private void OnAirEpisode(NewsShow.NewsContext context)
        {
            // A new episode cuts off the current one, and the old episode's Finished fires before
            // it is replaced.
            _newsContext?.Finished.Invoke();
            _newsContext = context;

            var storyBreaks = string.Join(" +++ ", context.Stories);
            // For example, stories A and B become '     +++ A +++ B +++     '.
            var completeString = "     +++ " + storyBreaks + " +++     ";
            Vector2 preferredSize = NewsText.GetPreferredValues(completeString);
            _tickerWidth = preferredSize.x;
            _tickerProgress = 0;
            NewsText.text = completeString;

            // The rect is resized to the measured size so the whole line fits without wrapping.
            NewsText.rectTransform.sizeDelta = preferredSize;
            NewsGameplayToggle.Set(true);
        }
    }
}
