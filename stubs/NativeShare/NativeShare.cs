// Stand-in for the NativeShare plugin (its older static API): no share sheet here; every share is
// recorded (body, file, link, subject, MIME type) for the host to read, and logged.
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
    public sealed class ShareRecord
    {
        public string body, filePath, url, subject, mimeType, chooserText;
        public bool chooser;
    }

    static readonly List<ShareRecord> shares = new List<ShareRecord>();

    /// <summary>Every share, in order.</summary>
    public static IReadOnlyList<ShareRecord> Shares { get { return shares; } }

    public static void Share(string body, string filePathToShare = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "Select sharing app")
    {
        shares.Add(new ShareRecord
        {
            body = body, filePath = filePathToShare, url = url, subject = subject,
            mimeType = mimeType, chooser = chooser, chooserText = chooserText
        });
        Debug.Log("NativeShare: \"" + body + "\"" + (string.IsNullOrEmpty(filePathToShare) ? "" : " file " + filePathToShare) + (string.IsNullOrEmpty(url) ? "" : " link " + url));
    }
}
