// Stand-in for the NativeShare plug-in: collects the files and reports "not shared", as a desktop has no share sheet.
using System;
using System.Collections.Generic;

public class NativeShare
{
    public enum ShareResult { NotShared }

    public delegate void ShareResultCallback(ShareResult result, string shareTarget);

    readonly List<string> files = new List<string>();
    readonly List<string> mimes = new List<string>();
    ShareResultCallback callback;

    public IReadOnlyList<string> Files => files;

    public NativeShare AddFile(string filePath, string mime = null)
    {
        files.Add(filePath);
        mimes.Add(mime);
        return this;
    }

    public NativeShare SetCallback(ShareResultCallback callback)
    {
        this.callback = callback;
        return this;
    }

    public void Share()
    {
        callback?.Invoke(ShareResult.NotShared, null);
    }
}
