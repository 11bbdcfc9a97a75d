using Jallatia.Autobahn.Driving;
using UnityEngine;

namespace Jallatia.Autobahn
{
    /// <summary>
    /// Follows its Character along z at the character's expected speed, in the character's x, so a runner
    /// at normal speed pulls away and one who slows down or staggers is caught.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Police : MonoBehaviour
    {
        public Character Chasing;
        public Indicator[] Sirens;

        private Rigidbody _body;

        private void Awake()
        {
            _body = GetComponent<Rigidbody>();
            Settings.Instance.DisableFlashingColors.Use(disabled =>
            {
                foreach (var siren in Sirens)
                    siren.Blinking = !disabled;
            });
        }

        private void FixedUpdate()
        {
            if (!Chasing)
                return;
            var position = _body.position;
            _body.MovePosition(new Vector3(Chasing.transform.position.x, position.y,
                position.z + Chasing.CurrentExpectedSpeed * Time.fixedDeltaTime));
        }
    }
}
