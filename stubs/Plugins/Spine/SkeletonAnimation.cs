// Stand-in for the Spine runtime for Unity: the SkeletonAnimation component (state and skeleton, no drawing).
using System;
using Spine;
using UnityEngine;

namespace Spine.Unity {
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimation : MonoBehaviour {
        [NonSerialized] public Spine.AnimationState state;
        [NonSerialized] public Skeleton skeleton;
        public bool loop;
        public string initialSkinName = "default";
        [SerializeField] protected string _animationName;
        SkeletonData data = new SkeletonData();

        public Skeleton Skeleton {
            get {
                Initialize(false);
                return skeleton;
            }
        }

        /// <summary>
        /// Reads the animation on track 0 (null before Initialize). Setting replaces track 0, looping
        /// as `loop` says; the name set last is not set again; null or empty clears track 0.
        /// </summary>
        public string AnimationName {
            get {
                if (state == null)
                    return null;
                var entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set {
                if (_animationName == value)
                    return;
                _animationName = value;
                if (state == null)
                    return;
                if (string.IsNullOrEmpty(value))
                    state.ClearTrack(0);
                else
                    state.SetAnimation(0, value, loop);
            }
        }

        void Awake() {
            Initialize(false);
        }

        /// <summary>
        /// Builds a new skeleton and state (handlers and attachment changes are lost), sets the initial
        /// skin and plays the animation name set last if the data has it.
        /// </summary>
        public void Initialize(bool overwrite) {
            if (state != null && !overwrite)
                return;
            state = null;
            skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName))
                skeleton.SetSkin(initialSkinName);
            state = new Spine.AnimationState(data);
            if (!string.IsNullOrEmpty(_animationName) && data.FindAnimation(_animationName) != null) {
                state.SetAnimation(0, _animationName, loop);
                Update(0);
            }
        }

        public void Update() {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime) {
            if (state != null)
                state.Update(deltaTime);
        }

        // Stand-in only: the skeleton data the scene's asset would hold.

        /// <summary>
        /// Declares an animation and its length.
        /// </summary>
        public void AddAnimation(string name, float duration) {
            data.animations.Add(new Animation(name, duration));
        }

        /// <summary>
        /// Declares a slot and its attachments; the first one is shown in the setup pose (a null first
        /// leaves the slot empty). Every skin holds them. Skeletons built before keep their slots until
        /// Initialize(true).
        /// </summary>
        public void AddSlot(string slot, params string[] attachments) {
            data.AddSlot(slot, attachments);
        }
    }
}
