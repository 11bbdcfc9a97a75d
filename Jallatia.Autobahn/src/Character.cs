/*
 * Runs a lane-based runner: FixedUpdate pushes the Rigidbody forward at the combined speed, sets x
 * from fractional lane progress and floors y at the spawn height, while Update ticks gravity, the
 * speed ramp, stagger and boost timers, lane snapping and footsteps. Score is forward z divided by
 * 5 and is reported as it grows. Hitting a Vehicle or Police or dropping below y -0.1 goes through
 * ForceDeath, filtered by CanDie, which destroys the object 1.5 seconds later. Items follow
 * select, prepare, then confirm or cancel, and confirming removes the item unless GodMode is set.
 */
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.ItemSystem;
using Jallatia.Autobahn.Steam;
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jallatia.Autobahn
{
    [RequireComponent(typeof(Rigidbody))]
    public class Character : MonoBehaviour
    {
        /// <summary>
        /// Animator parameters are hashed once so the per-frame SetBool, SetFloat and SetTrigger
        /// calls skip string lookups.
        /// </summary>
        private static readonly int AnimSpeed = Animator.StringToHash("Speed");
        private static readonly int AnimDeath = Animator.StringToHash("Death");
        private static readonly int AnimStrafeDirection = Animator.StringToHash("StrafeDirection");
        private static readonly int AnimSpeedChangeFactor = Animator.StringToHash("SpeedChangeFactor");
        private static readonly int AnimJumping = Animator.StringToHash("Jumping");
        private static readonly int AnimStaggerd = Animator.StringToHash("Staggerd");
        private static readonly int AnimInjured = Animator.StringToHash("IsInjured");
        private static readonly int AnimIsFalling = Animator.StringToHash("IsFalling");
        private static readonly int AnimPickUpItem = Animator.StringToHash("PickUpItem");

        [Serializable]
        public class MovedEvent : UnityEngine.Events.UnityEvent<float> { }

        public MovedEvent OnMoved;
        
        [Serializable]
        public class ScoreEvent : UnityEngine.Events.UnityEvent<int> { }

        /// <summary>
        /// FormerlySerializedAs lets values saved under the listed older field names load into this
        /// field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("movingSpeedForward")][UnityEngine.Serialization.FormerlySerializedAs("CurrentSpeed")]
        public float MovementSpeed = 15f;
        public float SlowDownSpeedUpFactor = 1.5f;
        [UnityEngine.Serialization.FormerlySerializedAs("jumpHeight")] 
        public float JumpHeight = 1800f;
        public float LaneSwitchSpeed = 3f;
        [UnityEngine.Serialization.FormerlySerializedAs("SpeedGainSpeed")]
        public float MovementSpeedModifierIncrease = 0.3f;
        [UnityEngine.Serialization.FormerlySerializedAs("MaxSpeedModifier")]
        public float MaxMovementSpeedModifier = 200f;
        public float StaggerTime = 1.5f;
        /// <summary>
        /// Added to the speed while staggered; the negative default slows the character by 2 units
        /// per second.
        /// </summary>
        public float StaggerSlowDownFactor = -2f;
        public float BoostSpeedUpFactor = 20f;
        public float SpeedToFootstepFactor = .1f;
        public UnityEngine.Events.UnityEvent OnStaggered;
        
        [Serializable]
        public class DeathEvent : UnityEngine.Events.UnityEvent<int> { }

        public enum DeathCause {
            Generic,
            Impact,
            OutOfBounds
        }
        
        public ScoreEvent OnScore;
        public DeathEvent OnDeath;
        public DeathEvent OnWillDie;

        [Serializable]
        public class ItemChangedEvent : UnityEngine.Events.UnityEvent<int> { }

        public ItemChangedEvent OnItemChanged;
        
        [Serializable]
        public class ItemEvent : UnityEngine.Events.UnityEvent<Item> { }
        
        public ItemEvent OnItemPreparing;
        public ItemEvent OnItemUnPreparing;
        public ItemEvent OnItemAdded;
        public ItemEvent OnItemRemoved;
        public ItemEvent OnItemUsed;

        public AssignRandomClipToAudioSource ItemPickupAudio;
        public UnityEngine.Events.UnityEvent OnBoostStart;
        public UnityEngine.Events.UnityEvent OnBoostEnd;
        
        public List<Item> Items = new List<Item>();
        /// <summary>
        /// AddItemInstance does not check this limit; it is only read through CanHoldMoreItems.
        /// </summary>
        public int MaxItems = 3;

        public GameObject[] Models;
        public GameObject DeathFxPrefab;

        public int Score = 0;
        public float CurrentExpectedSpeed => MovementSpeed + MovementSpeedModifier;
        /// <summary>
        /// Example with defaults and no ramp yet: 15 base + 0 modifier + 1 neutral speed-change
        /// factor = 16 units per second, 36 while boosted, 14 while staggered.
        /// </summary>
        public float CurrentAbsoluteSpeed => CurrentExpectedSpeed + CurrentUnexpectedMovementSpeedModifier;

        public float CurrentUnexpectedMovementSpeedModifier =>
            _speedChangeFactor + (IsBoosted ? BoostSpeedUpFactor : 0f) + (IsStaggered ? StaggerSlowDownFactor : 0f);
        
        public LayerMask GroundLayer;

        /// <summary>
        /// Index into Items; removals can leave it out of range, which GetSelectedItem and
        /// GetSelectedItemIndex report as null and -1.
        /// </summary>
        private int _selectedItem = 0;

        public bool GodMode = false;
        [NonSerialized]
        public bool PreparingItemUsage = false;

        public LayeredAudioSource Footsteps;

        public float BoostedTimeLeft = 0;
        
        /// <summary>
        /// The neutral value is 1, not 0, so even without input it adds 1 to the speed;
        /// MoveFasterSlowDown switches it to plus or minus SlowDownSpeedUpFactor.
        /// </summary>
        private float _speedChangeFactor = 1f;

        /// <summary>
        /// Its x is the world x of lane 0, and its y is both the floor FixedUpdate clamps to and
        /// part of the ground ray length.
        /// </summary>
        private Vector3 _startingPosition;
        
        public bool IsStaggered => _staggerTimeLeft > 0;
        public bool IsBoosted => BoostedTimeLeft > 0;
        public bool IsDead => !_isAlive;
        public bool CanHoldMoreItems => Items.Count < MaxItems;

        public bool CanGrantAchievements = false;
        
        /// <summary>
        /// Lanes are plain integers relative to the spawn lane with no bounds; _currentLane only
        /// catches up with _targetLane once Update finds the fractional _laneSwitchProgress within
        /// 0.1 of it.
        /// </summary>
        private int _currentLane = 0;
        private int _targetLane = 0;
        private float _laneSwitchProgress = 0;

        [NonSerialized]
        public Rigidbody Body;

        private Animator _animator;

        /// <summary>
        /// Starts at gravity's y, is set to JumpHeight by Jump, then is pulled back toward gravity
        /// in Update.
        /// </summary>
        private float _verticalVelocity;
        private float _gravity;
        private bool _isAlive = true;
        private float _staggerTimeLeft = 0;
        private float _timeSinceLastFootstep;

        [FormerlySerializedAs("MovementSpeedForwardModifier")] public float MovementSpeedModifier;

        private void Awake()
        {
            // Captured before any movement because lane x, the y floor and the ground ray all
            // measure from it.
            _startingPosition = transform.position;
            Body = GetComponent<Rigidbody>();
            _animator = GetComponent<Animator>();

            _gravity = Physics.gravity.y;
            _verticalVelocity = _gravity;

            // Models.Random() picks one model and only that one stays active.
            var randomModel = Models.Random();
            foreach (var potentialModel in Models)
            {
                potentialModel.SetActive(potentialModel == randomModel);
            }

            var newInstances = new List<Item>();
            // Walks backwards so RemoveAt does not shift entries still to be visited; prefab
            // references are swapped for fresh instances and re-added through AddItemInstance,
            // which appends them in reverse, e.g. prefabs [A, B] become [B', A']. Entries that are
            // not prefabs stay ahead of them.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                Item originalPrefab = Items[i];
                if(JallatiaPrefab.IsPrefab(originalPrefab.gameObject))
                {
                    var realInstance = Instantiate(originalPrefab);
                    newInstances.Add(realInstance);
                    Items.RemoveAt(i);
                }
            }
            newInstances.ForEach(AddItemInstance);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // The two checks are independent: if both components are present, the police check
            // still kills a boosted character whose Impact death CanDie refused.
            Driving.Vehicle vehicle = collision.gameObject.GetComponent<Vehicle>();
            if (vehicle)
            {
                UnityEngine.Debug.LogFormat("Character {0} was run over by {1}", this, vehicle);
                ForceDeath(DeathCause.Impact);
            }

            Police police = collision.gameObject.GetComponent<Police>();
            if (police)
            {
                UnityEngine.Debug.LogFormat("Character {0} was caught by police {1}", this, police);
                ForceDeath(DeathCause.Generic);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // MoveTowards changes the velocity by at most deltaTime × Body.mass per frame, so a
            // jump's upward speed decays linearly toward gravity.
            _verticalVelocity = Mathf.MoveTowards(_verticalVelocity, _gravity, Time.deltaTime * Body.mass);
            // The ramp is capped at MaxMovementSpeedModifier; the max-speed achievement is set on
            // every frame spent at the cap.
            MovementSpeedModifier = Mathf.Min(MaxMovementSpeedModifier, MovementSpeedModifier + (Time.deltaTime * MovementSpeedModifierIncrease));
            if (MovementSpeedModifier >= MaxMovementSpeedModifier && CanGrantAchievements)
            {
                SteamAchievements.Instance.ReachedMaxSpeed.Granted = true;
            }

            // Clamped at 0 so IsStaggered turns false exactly when the countdown runs out.
            _staggerTimeLeft = Mathf.Max(0, _staggerTimeLeft - Time.deltaTime);
            if (_animator)
            {
                if (IsStaggered)
                {
                    _animator.SetBool(AnimInjured, true);
                }
                else
                {
                    _animator.SetBool(AnimInjured, false);
                }
            }

            var wasGrounded = IsGrounded();
            _animator.SetBool(AnimIsFalling, !wasGrounded);
            // Comparing against the value before the decrement fires OnBoostEnd only on the frame
            // the timer reaches 0.
            var previouslyBoosted = BoostedTimeLeft;
            BoostedTimeLeft = Mathf.Max(0, BoostedTimeLeft - Time.deltaTime);
            if (previouslyBoosted > 0 && BoostedTimeLeft <= 0)
            {
                OnBoostEnd.Invoke();
            }

            // This keeps firing on later frames until the object is destroyed, but CanDie turns
            // those extra calls away since _isAlive is already false.
            if (transform.position.y < -0.1f)
            {
                UnityEngine.Debug.LogFormat("Character {0} fell out of the map at {1}", this, transform.position.y);
                ForceDeath(DeathCause.OutOfBounds);
            }
            
            // Progress moves LaneSwitchSpeed lanes per second; with the default 3, a one-lane
            // switch counts as done after about 0.3 seconds (0.9 lane), when
            // IsCurrentlySwitchingLane turns false and a new switch may start while x still glides
            // the last 0.1.
            _laneSwitchProgress = Mathf.MoveTowards(_laneSwitchProgress, _targetLane, LaneSwitchSpeed * Time.deltaTime);
            if (Math.Abs(_laneSwitchProgress - _targetLane) < 0.1f)
            {
                _currentLane = _targetLane;
                _animator.SetFloat(AnimStrafeDirection, 0);
            }

            if (Footsteps)
            {
                _timeSinceLastFootstep += Time.deltaTime;
                // Steps play only while grounded, at an interval of SpeedToFootstepFactor /
                // (speed-change factor + boost and stagger terms + SlowDownSpeedUpFactor + 1);
                // with defaults that is 0.1 / 3.5 ≈ 0.029 s normally and 0.1 / 1 = 0.1 s while
                // slowing down.
                if (_timeSinceLastFootstep > (SpeedToFootstepFactor / (CurrentUnexpectedMovementSpeedModifier + SlowDownSpeedUpFactor + 1)) && wasGrounded)
                {
                    Footsteps.GetOrCreate().Reassign();
                    _timeSinceLastFootstep = 0;
                }
            }
        }
        
        private void FixedUpdate()
        {
            var originalPosition = Body.position;
            // Multiplying by 0 after death stops forward motion while x and y updates continue.
            int alive = _isAlive ? 1 : 0;
            float zToAdd = CurrentAbsoluteSpeed * alive;
            // Integrates vertical velocity but never lets y go below the spawn height.
            float y = Mathf.Max(originalPosition.y + (_verticalVelocity * Time.fixedDeltaTime), _startingPosition.y);

            var originalZ = Body.position.z;
            // x is absolute, not accumulated: progress 1.5 puts the character halfway between
            // lanes 1 and 2, 1.5 × LANE_WIDTH right of the spawn x.
            var newPosition = new Vector3(
                (_laneSwitchProgress * JallatiaConstants.LANE_WIDTH) + _startingPosition.x,
                y,
                originalPosition.z + (zToAdd * Time.fixedDeltaTime));
            Body.MovePosition(newPosition);

            var newZ = newPosition.z;

            if (CanGrantAchievements)
            {
                // Only forward movement counts toward the distance achievement.
                var deltaDistance = newPosition.z - originalZ;
                if (deltaDistance > 0)
                {
                    SteamAchievements.Instance.DistanceTravelled.Current += deltaDistance;
                }
            }
            
            int oldScore = Score;
            // Score comes from absolute world z, truncated: z = 12.7 gives 2, so a spawn z away
            // from 0 shifts the score.
            int newScore = (int) (newZ / 5);
            Score = newScore;
            OnMoved.Invoke(newZ);
            if (_animator)
            {
                _animator.SetFloat(AnimSpeed, zToAdd);    
            }

            // Only increases are reported: OnScore gets the points gained this step, while OnMoved
            // above gets the raw z every step.
            int scoreDifference = newScore - oldScore;
            if (scoreDifference > 0)
            {
                OnScore.Invoke(scoreDifference);
            }

            if (CanGrantAchievements)
            {
                if (Score > 100)
                {
                    SteamAchievements.Instance.MoreThan100Score.Granted = true;
                }
                if (Score > 1000)
                {
                    SteamAchievements.Instance.MoreThan1000Score.Granted = true;
                }
                if (Score > 10000)
                {
                    SteamAchievements.Instance.MoreThan10000Score.Granted = true;
                }
            }
        }

        public bool IsGrounded()
        {
            Transform ownTransform = transform;
            // Casts along the local down axis for the spawn height plus 0.1 and hits only
            // GroundLayer; with spawn y at 0 the ray is 0.1 long.
            return Physics.Raycast(ownTransform.position, -ownTransform.up, _startingPosition.y + 0.1f, GroundLayer);
        }

        public void Jump()
        {
            // Only a grounded character can jump, so there is no jump in mid-air.
            if (IsGrounded())
            {
                _verticalVelocity = JumpHeight;
                if (_animator)
                {
                    _animator.SetTrigger(AnimJumping);
                }   
            }
        }

        public void ForceStagger()
        {
            UnityEngine.Debug.LogFormat("{0} was staggered!", this);
            // A boost makes the character immune to staggering, though the log line still runs;
            // repeated staggers reset the timer to StaggerTime rather than adding to it.
            if (IsBoosted)
            {
                return;
            }
            _staggerTimeLeft = StaggerTime;
            if (_animator)
            {
                _animator.SetTrigger(AnimStaggerd);
            }
            OnStaggered.Invoke();
        }

        public void ForceDeath(DeathCause cause)
        {
            UnityEngine.Debug.LogFormat("{0} died due to {1}!", this, cause);
            // CanDie rules out a second death and an Impact death while boosted.
            if (!CanDie(cause))
            {
                return;
            }
            
            int lastScore = Score;
            // Listeners hear OnWillDie right away with the final score; OnDeath follows only after
            // the delay.
            OnWillDie.Invoke(lastScore);
            
            var myTransform = transform;
            GameObject deathFx = Instantiate(DeathFxPrefab, myTransform.position, myTransform.rotation);
            deathFx.name = "[DEATH] " + DeathFxPrefab.name + " - " + name;

            // Clearing this stops forward movement in FixedUpdate and makes later ForceDeath calls
            // no-ops.
            _isAlive = false;
            if (_animator)
            {
                _animator.SetTrigger(AnimDeath); 
            }
            // Lifting all constraints lets physics tumble the body during the death delay.
            Body.constraints = RigidbodyConstraints.None;
            
            TimerEvent.After(1.5f, () =>
            {
                // Unity defers Destroy to the end of the frame, so OnDeath and the achievement
                // updates below still run with the score captured before the delay; the highscore
                // is only ever raised.
                Destroy(gameObject);
                OnDeath.Invoke(lastScore);

                if (CanGrantAchievements)
                {
                    SteamAchievements.Instance.Deaths.Current++;
                    if (lastScore > SteamAchievements.Instance.Highscore.Current)
                        SteamAchievements.Instance.Highscore.Current = lastScore;
                }
            });
        }

        private bool CanDie(DeathCause cause)
        {
            // Only Impact deaths are blocked by a boost; police and falling out of bounds still
            // kill a boosted character.
            if (!_isAlive)
            {
                return false;
            }
            if (cause == DeathCause.Impact
                && IsBoosted)
            {
                return false;
            }
            return true;
        }

        public int GetCurrentLane()
        {
            return _currentLane;
        }

        public int GetTargetLane()
        {
            return _targetLane;
        }

        public bool IsCurrentlySwitchingLane()
        {
            return _currentLane != _targetLane;
        }

        public void SwitchLane(int direction, bool force = false)
        {
            // Requests are dropped while a switch is in progress unless force is set, which lets
            // the target move on by another lane, e.g. from 0 to 2. No bounds are applied to the
            // lane number.
            if (IsCurrentlySwitchingLane() && !force)
            {
                return;
            }

            // A zero direction changes nothing but is still logged.
            switch (direction)
            {
                case > 0:
                    _targetLane++;
                    _animator.SetFloat(AnimStrafeDirection, 1);
                    break;
                case < 0:
                    _targetLane--;
                    _animator.SetFloat(AnimStrafeDirection, -1);
                    break;
            }
            UnityEngine.Debug.LogFormat("Character {0} switched lane by {1} to {2}", this, direction, _targetLane);
        }

        public void Boost(float duration)
        {
            var previouslyBoosted = BoostedTimeLeft;
            // Durations add up: 2 s left plus a 3 s boost gives 5 s; OnBoostStart fires only when
            // coming from no boost.
            BoostedTimeLeft = BoostedTimeLeft + duration;
            if (previouslyBoosted <= 0 && BoostedTimeLeft > 0)
            {
                OnBoostStart.Invoke();
            }
        }

        public void MoveFasterSlowDown(float direction)
        {
            // Only the sign matters: with the default 1.5 and no ramp, speeds are 16.5 faster, 16
            // neutral and 13.5 slower.
            switch (direction)
            {
                case > 0:
                    _speedChangeFactor = SlowDownSpeedUpFactor;
                    break;
                case < 0:
                    _speedChangeFactor = SlowDownSpeedUpFactor * -1;
                    break;
                default:
                    _speedChangeFactor = 1f;
                    break;
            }

            if (_animator)
            {
                _animator.SetFloat(AnimSpeedChangeFactor, _speedChangeFactor);
            }
        }

        public void ChangeItemSelection(int direction)
        {
            // Selection is frozen while an item is being prepared, so the prepared item stays the
            // selected one.
            if (PreparingItemUsage || Items == null || Items.Count == 0)
            {
                return;
            }
            switch (direction)
            {
                case > 0:
                    _selectedItem++;
                    break;
                case < 0:
                    _selectedItem--;
                    break;
            }

            // Wraps around: with 3 items, stepping up from 2 gives 0 and stepping down from 0
            // gives 2. A zero direction still pulls an out-of-range index back in and raises
            // OnItemChanged.
            if (_selectedItem >= Items.Count)
            {
                _selectedItem = 0;
            }

            if (_selectedItem < 0)
            {
                _selectedItem = Items.Count - 1;
            }

            UnityEngine.Debug.LogFormat("Character {0} changed item selection by {1} to {2}", this, direction, _selectedItem);
            OnItemChanged.Invoke(_selectedItem);
        }

        public int GetSelectedItemIndex()
        {
            if (_selectedItem >= 0 && _selectedItem < Items.Count)
            {
                return _selectedItem;
            }

            return -1;
        }

        [CanBeNull]
        public Item GetSelectedItem()
        {
            if (_selectedItem >= 0 && _selectedItem < Items.Count)
            {
                return Items[_selectedItem];
            }

            return null;
        }

        public void AddItemInstance(Item item)
        {
            UnityEngine.Debug.LogFormat("Character {0} gained item {1}", this, item);
            var itemTransform = item.transform;
            // The item is parented to the character at its local origin.
            itemTransform.SetParent(transform);
            itemTransform.localPosition = Vector3.zero;
            itemTransform.localRotation = Quaternion.identity;
            _animator.SetTrigger(AnimPickUpItem);
            
            Items.Add(item);
            ItemPickupAudio.Reassign();
            OnItemAdded.Invoke(item);
            if (CanGrantAchievements)
            {
                SteamAchievements.Instance.ItemsPickedUp.Current++;
            }
        }

        public void RemoveItemInstance(Item item)
        {
            UnityEngine.Debug.LogFormat("Character {0} lost item {1}", this, item);
            int index = Items.IndexOf(item);
            // Items not in the list are ignored apart from the log line.
            if (index == -1)
            {
                return;
            }

            // Removing the item currently being prepared cancels that preparation first.
            if (index == _selectedItem && PreparingItemUsage)
            {
                PreparingItemUsage = false;
                item.Cancel(this);
            }

            // Keeps the same item selected when an earlier one is removed: with [A, B, C] and C
            // selected (2), removing A leaves index 1, still C; removing the selected item itself
            // moves selection to the one before it, floored at 0.
            if (index <= _selectedItem)
            {
                _selectedItem = Mathf.Max(_selectedItem - 1, 0);
            }
            
            Items.Remove(item);
            // Destroy is deferred to frame end, so OnItemRemoved listeners still get a usable item
            // reference.
            Destroy(item.gameObject);
            OnItemRemoved.Invoke(item);
        }

        public void PrepareUsingItem()
        {
            var selectedItem = GetSelectedItem();
            // Unity's Object bool check treats a destroyed item like null; only one preparation
            // can be active at a time.
            if (PreparingItemUsage || !selectedItem)
            {
                return;
            }
            PreparingItemUsage = true;
            selectedItem.Prepare(this);
            OnItemPreparing.Invoke(selectedItem);
        }

        public void CancelUsingItem()
        {
            var selectedItem = GetSelectedItem();
            if (!PreparingItemUsage || !selectedItem)
            {
                return;
            }
            PreparingItemUsage = false;
            selectedItem.Cancel(this);
            OnItemUnPreparing.Invoke(selectedItem);
        }

        public void ConfirmUsingItemWithoutTarget()
        {
            ConfirmUsingItemImpl(item => { item.UseWithoutTarget(this); });
        }

        public void ConfirmUsingItemWithLaneTarget(int laneOffset)
        {
            // The offset is reduced to its sign and applied to the current lane, not the target
            // lane, so mid-switch it aims from the lane being left; an offset of 3 from lane 0
            // still targets lane 1.
            var lane = _currentLane;
            switch (laneOffset)
            {
                case > 0:
                    lane++;
                    break;
                case < 0:
                    lane--;
                    break;
            }
            
            ConfirmUsingItemImpl(item => { item.UseWithLaneTarget(this, lane); });
        }

        public void ConfirmUsingItemWithCharacterTarget(Character target)
        {
            ConfirmUsingItemImpl(item => { item.UseWithCharacterTarget(this, target); });
        }

        private void ConfirmUsingItemImpl(Action<Item> fn)
        {
            if (!PreparingItemUsage)
            {
                return;
            }
            var selectedItem = GetSelectedItem();
            if (!selectedItem)
            {
                return;
            }
            // Clearing the flag before removal stops RemoveItemInstance from calling Cancel on an
            // item that was just used.
            PreparingItemUsage = false;
            fn(selectedItem);
            if (!GodMode)
            {
                // In GodMode items are never used up.
                RemoveItemInstance(selectedItem);
            }
            OnItemUsed.Invoke(selectedItem);
        }
    }
}
