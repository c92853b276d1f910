/*
 * Contract with one method that plays a sound and takes no arguments.
 */
namespace CardScanner.Services.Functional
{
    public interface IPlaySoundService
    {
        public void PlaySound();
    }
}
