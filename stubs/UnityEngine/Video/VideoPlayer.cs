// Stand-in for UnityEngine.Video's VideoPlayer: nothing is decoded or drawn. It keeps what it is
// given (clip or URL, looping, where it renders) and its playing state: Prepare is ready at once
// when there is a clip or URL, Play plays (preparing first), Pause and Stop stop, and the events
// a real player raises for these (prepareCompleted, started) are raised.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public class VideoClip : Object
    {
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30.0;
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event ErrorEventHandler errorReceived;

        VideoClip m_Clip;
        string m_Url = "";

        public VideoSource source { get; set; }
        public VideoClip clip
        {
            get { return m_Clip; }
            set { if (m_Clip != value) { m_Clip = value; Unprepare(); } }
        }
        public string url
        {
            get { return m_Url; }
            set { value = value ?? ""; if (m_Url != value) { m_Url = value; Unprepare(); } }
        }
        public bool playOnAwake { get; set; } = true;
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public double time { get; set; }
        public long frame { get; set; } = -1;
        /// <summary>
        /// Always null in this stub, whereas Unity's VideoPlayer returns the internal texture that
        /// decoded frames are placed in.
        /// </summary>
        public Texture texture { get { return null; } }

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get { return isPrepared && !isPlaying && paused; } }
        bool paused;

        bool HasSource { get { return source == VideoSource.Url ? !string.IsNullOrEmpty(m_Url) : m_Clip != null; } }

        /// <summary>
        /// Here preparing finishes before the call returns and raises prepareCompleted at once; in
        /// Unity, Prepare starts asynchronous preparation, so prepareCompleted comes later and
        /// isPrepared is not yet true on return.
        /// </summary>
        public void Prepare()
        {
            if (isPrepared) return;
            if (!HasSource)
            {
                if (errorReceived != null) errorReceived(this, "VideoPlayer has no " + (source == VideoSource.Url ? "URL" : "clip") + " to play");
                return;
            }
            isPrepared = true;
            frame = 0;
            time = 0;
            if (prepareCompleted != null) prepareCompleted(this);
        }

        public void Play()
        {
            Prepare();
            if (!isPrepared || isPlaying) return;
            isPlaying = true;
            paused = false;
            if (started != null) started(this);
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            paused = true;
        }

        public void Stop()
        {
            isPlaying = false;
            paused = false;
            isPrepared = false;
            time = 0;
            frame = -1;
        }

        void Unprepare()
        {
            if (isPrepared || isPlaying) Stop();
        }
    }
}
