/*
 * Plays Beep.wav through the audio service only when warning sounds are enabled in
 * App.settingsData; otherwise it does nothing.
 */
namespace CardScanner.Services.Functional
{
    public class PlaySoundService : IPlaySoundService
    {
        private readonly IAudioService _audioService;
        public PlaySoundService(IAudioService audioService) 
        {
            _audioService = audioService;
        }

        public void PlaySound()
        {
            if (App.settingsData.IsWarningSoundEnabled)
            {
                _audioService.PlayAudioFile("Beep.wav");
            }
        }
    }
}
