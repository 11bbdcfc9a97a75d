/*
 * Moves a news helicopter around a tracked character and films it. At random intervals it picks a
 * new local offset, active camera and field of view, then eases toward them each frame while
 * aiming the camera and searchlight at the character. When no episode is airing, it asks the
 * NewsShow to air one. All easing shares one step, Speed times frame time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Jallatia.Autobahn.News
{
  public class NewsHelicopter : MonoBehaviour
  {
    public Character Tracking;
    public Light SearchLight;
    public float Speed;

    [FormerlySerializedAs("MoveInterval")]
    public float OffsetInterval;

    public Vector3 Offset;
    public Vector3 MinOffset;
    public Vector3 MaxOffset;
    private float _timeToNextOffset;

    public float FovInterval;
    public float Fov;
    public float MinFov;
    public float MaxFov;
    private float _timeToNextFov;

    public List<Camera> Cameras;
    public float CamerasInterval;
    private float _timeToNextCamera;
    private Camera _camera;

    public float StoryInterval;
    public NewsShow Show;
    private float _timeToNextStory;

    private void Awake()
    {
      // A random first delay between 0 and StoryInterval spreads out the first story.
      _timeToNextStory = Random.Range(0f, StoryInterval);
    }

    private void Update()
    {
      if (!Tracking)
        return;

      var helicopter = transform;
      var helicopterPosition = helicopter.localPosition;
      var trackingPosition = Tracking.transform.position;
      // This value is used as the move step and as the Slerp and Lerp factor.
      var step = Speed * Time.deltaTime;

      helicopter.localPosition = Vector3.MoveTowards(helicopterPosition, Offset, step);
      if (_timeToNextOffset <= 0f)
        ChangeOffset();
      _timeToNextOffset -= Time.deltaTime;

      // The camera timer starts at zero, so this runs on the first tracked frame and assigns
      // _camera before the rotation code below reads it.
      if (_timeToNextCamera <= 0f)
        ChangeCamera();
      _timeToNextCamera -= Time.deltaTime;

      _camera.transform.rotation = Quaternion.Slerp(_camera.transform.rotation,
        Quaternion.LookRotation(trackingPosition - _camera.transform.position), step);
      SearchLight.transform.rotation = Quaternion.Slerp(SearchLight.transform.rotation,
        Quaternion.LookRotation(trackingPosition - SearchLight.transform.position), step);

      // This timer counts down before its check, unlike the offset and camera timers; starting
      // from zero, the first change still happens on the first frame.
      _timeToNextFov -= Time.deltaTime;
      if (_timeToNextFov <= 0f)
        ChangeFov();
      _camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, Fov, step);

      _timeToNextStory -= Time.deltaTime;
      if (_timeToNextStory <= 0f)
        PlayNextNewsStory();
    }

    private void ChangeFov()
    {
      _timeToNextFov = Random.Range(0f, FovInterval);
      Fov = Random.Range(MinFov, MaxFov);
    }

    private void ChangeOffset()
    {
      _timeToNextOffset = Random.Range(0f, OffsetInterval);
      Offset = new Vector3
      {
        x = Random.Range(MinOffset.x, MaxOffset.x),
        y = Random.Range(MinOffset.y, MaxOffset.y),
        z = Random.Range(MinOffset.z, MaxOffset.z)
      };
    }

    private void ChangeCamera()
    {
      _timeToNextCamera = Random.Range(0f, CamerasInterval);
      _camera = Cameras.Random();
      foreach (var cam in Cameras)
        cam.enabled = cam == _camera;
    }

    private void PlayNextNewsStory()
    {
      // While an episode is airing the timer is not reset, so it stays at or below zero and airing
      // is retried every frame until the current show ends.
      if (Show.CurrentShow == null)
      {
        _timeToNextStory = Random.Range(0f, StoryInterval);
        Show.AirNewEpisodeNow(Tracking);
      }
    }
  }
}
