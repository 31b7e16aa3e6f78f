// Stand-in for Easy Movie Texture's MediaPlayerCtrl: no video is decoded. Load keeps the file
// name; on the next frame the player is ready (OnReady, then OnVideoFirstFrameReady) if the file
// exists, or fails (OnVideoError) if it does not. "file://" URLs are read as local paths.
using System;
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK = 200,
        MEDIA_ERROR_IO = -1004,
        MEDIA_ERROR_MALFORMED = -1007,
        MEDIA_ERROR_TIMED_OUT = -110,
        MEDIA_ERROR_UNSUPPORTED = -1010,
        MEDIA_ERROR_SERVER_DIED = 100,
        MEDIA_ERROR_UNKNOWN = 1
    }

    public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

    public delegate void VideoEnd();
    public delegate void VideoReady();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);
    public delegate void VideoFirstFrameReady();

    public string m_strFileName;
    public bool m_bAutoPlay = true;
    /// <summary>
    /// Nothing here reads m_bLoop, and since no video runs the state never reaches END, so no end
    /// of playback or loop ever happens; in Easy Movie Texture this flag makes the video start over
    /// when it ends.
    /// </summary>
    public bool m_bLoop;

    /// <summary>
    /// The VideoEnd delegate has no OnEnd field here to hold it, unlike the plugin, whose player
    /// exposes OnEnd and calls it when a video finishes.
    /// </summary>
    public VideoReady OnReady;
    public VideoError OnVideoError;
    public VideoFirstFrameReady OnVideoFirstFrameReady;

    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    bool loadPending;
    int loadFrame;

    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
        state = MEDIAPLAYER_STATE.NOT_READY;
        loadPending = true;
        loadFrame = Time.frameCount;
        Debug.Log("MediaPlayerCtrl: load " + strFileName);
    }


    public void Play()
    {
        if (state == MEDIAPLAYER_STATE.READY || state == MEDIAPLAYER_STATE.PAUSED || state == MEDIAPLAYER_STATE.STOPPED || state == MEDIAPLAYER_STATE.END)
            state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause() { if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED; }
    public void Stop() { if (state == MEDIAPLAYER_STATE.PLAYING || state == MEDIAPLAYER_STATE.PAUSED) state = MEDIAPLAYER_STATE.STOPPED; }

    void Update()
    {
        if (!loadPending || Time.frameCount <= loadFrame) return;
        loadPending = false;
        if (File.Exists(LocalPath(m_strFileName)))
        {
            state = m_bAutoPlay ? MEDIAPLAYER_STATE.PLAYING : MEDIAPLAYER_STATE.READY;
            if (OnReady != null) OnReady();
            if (OnVideoFirstFrameReady != null) OnVideoFirstFrameReady();
        }
        else
        {
            state = MEDIAPLAYER_STATE.ERROR;
            Debug.Log("MediaPlayerCtrl: cannot open " + m_strFileName);
            // The error passed is always MEDIA_ERROR_IO with MEDIA_ERROR_UNKNOWN here, whatever
            // made the open fail; the plugin passes on the codes the platform's player reports.
            if (OnVideoError != null) OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_IO, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
        }
    }

    static string LocalPath(string name)
    {
        if (string.IsNullOrEmpty(name)) return "";
        if (name.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
        {
            string path = name.Substring("file://".Length);
            Uri uri;
            if (!File.Exists(path) && Uri.TryCreate(name, UriKind.Absolute, out uri) && uri.IsFile) return uri.LocalPath;
            return path;
        }
        // As the plugin: a bare name is read from StreamingAssets.
        return Path.IsPathRooted(name) ? name : Path.Combine(Application.streamingAssetsPath, name);
    }
}
