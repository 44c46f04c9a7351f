/*
 * Turns upload progress reports into a file-name callback fired on completion.
 */
using System;
using Autodesk.Storage.Client;

namespace Autodesk.Plant.Projects.Client;

public class ProgressInfo : IProgress<UploadProgress>
{
    private readonly string _fileName;
    private readonly Action<string> _action;

    public ProgressInfo(string fileName, Action<string> action)
    {
        _fileName = fileName;
        _action = action;
    }

    public void Report(UploadProgress value)
    {
        // For a TotalLength of 1000, a Position of 500 is ignored and 1000 invokes the action.
        if (value.Position == value.Context.TotalLength)
        {
            _action?.Invoke(_fileName);
        }
    }
}
