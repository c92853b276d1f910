/*
 * Plays an audio file given by its file name.
 */
namespace CardScanner.Services
{
    public interface IAudioService
    {
        public void PlayAudioFile(string fileName);
    }
}
