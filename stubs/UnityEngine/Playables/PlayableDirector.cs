// Stand-in for UnityEngine.Playables.PlayableDirector (Unity playables; a MonoBehaviour here so the frame loop updates it): holds the played asset and time (nothing is
// animated); time advances with the engine's time while playing, stopping at the asset's end.
using System;

namespace UnityEngine.Playables
{
    public sealed class PlayableDirector : MonoBehaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public bool playOnAwake { get; set; } = true;
        public double time { get; set; }
        public double initialTime { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0d;
        public PlayState state { get; private set; } = PlayState.Paused;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public void Play() { if (playableAsset == null) return; state = PlayState.Playing; played?.Invoke(this); }
        public void Play(PlayableAsset asset) { playableAsset = asset; time = initialTime; Play(); }
        public void Pause() { if (state != PlayState.Playing) return; state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() { if (playableAsset != null) state = PlayState.Playing; }
        public void Stop() { state = PlayState.Paused; time = initialTime; stopped?.Invoke(this); }
        public void Evaluate() { }

        private void OnEnable() { if (playOnAwake) Play(); }

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration) Stop();
        }
    }
}
