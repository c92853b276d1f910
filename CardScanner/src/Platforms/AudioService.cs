/*
 * Plays a bundled Android asset through a new MediaPlayer, which starts itself once it is
 * prepared.
 */
using CardScanner.Services;

namespace CardScanner.Platforms;

public class AudioService : IAudioService
{
    private global::Android.Media.MediaPlayer? _mediaPlayer;

    public void PlayAudioFile(string fileName)
    {
        _mediaPlayer = new global::Android.Media.MediaPlayer();
        var fd = global::Android.App.Application.Context.Assets!.OpenFd(fileName);
        _mediaPlayer.Prepared += (s, e) => { _mediaPlayer.Start(); };
        // Wait blocks until the data source is set, because Prepare must follow it.
        Task.Run(async () => { await _mediaPlayer.SetDataSourceAsync(fd.FileDescriptor, fd.StartOffset, fd.Length); }).Wait();
        _mediaPlayer.Prepare();
    }
}
