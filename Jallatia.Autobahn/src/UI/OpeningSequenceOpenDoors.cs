/*
 * Swings a pair of doors open when a camera enters its trigger and closed when the camera leaves.
 * The trigger handlers set the direction and restart a timer. Update advances the timer up to
 * TimeToOpen and maps the elapsed fraction through Curve. It then sets the left door's Y angle to
 * Rotation times that amount and the right door's to the negative.
 */
using UnityEngine;

namespace Jallatia.Autobahn.UI
{
    public class OpeningSequenceOpenDoors : MonoBehaviour
    {
        public float TimeToOpen = 1f;
        public Transform Left;
        public Transform Right;
        public float Rotation = 160f;
        public AnimationCurve Curve;

        private bool _opening;
        private float _time;

        private void Awake()
        {
            // With a full timer and _opening false, the fraction is (T - T) / T = 0, so the doors
            // start at Curve(0).
            _time = TimeToOpen;
        }

        private void Update()
        {
            _time = Mathf.Min(TimeToOpen, _time + Time.deltaTime);
            // Closing runs the curve backwards. With TimeToOpen 1, 0.25 s after exit the amount is
            // Curve(0.75), reaching Curve(0) once the timer is full.
            var openAmount = _opening ? Curve.Evaluate(_time / TimeToOpen) : Curve.Evaluate((TimeToOpen - _time) / TimeToOpen);
            var rot = Rotation * openAmount;
            var rotEulerLeft = Left.localRotation.eulerAngles;
            rotEulerLeft.y = rot;
            Left.localRotation = Quaternion.Euler(rotEulerLeft);
            var rotEulerRight = Right.localRotation.eulerAngles;
            rotEulerRight.y = -rot;
            Right.localRotation = Quaternion.Euler(rotEulerRight);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only colliders whose object has a Camera component react.
            if (other.GetComponent<Camera>())
            {
                Debug.LogFormat("[OPENING SEQUENCE] {0} was entered by {1}", this, other);
                _opening = true;
                _time = 0f;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.GetComponent<Camera>())
            {
                Debug.LogFormat("[OPENING SEQUENCE] {0} was exited by {1}", this, other);
                _opening = false;
                _time = 0f;
            }
        }
    }
}
