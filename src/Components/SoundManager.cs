/*
 * Wraps XACT audio as a game component: SetUpGameComponents loads the engine and its sound and
 * wave banks, the cue methods pass through to the sound bank, and Update pumps the engine each
 * frame. The banks must be loaded before PlayCue or GetCue is called.
 */
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Audio;

namespace Labs.Games.RGC.Components
{
    public class SoundManager : GameComponent
    {
        public float GeneralVolume { get; set; }
        public float MusicVolume { get; set; }
        public float SoundFXVolume { get; set; }

        public SoundBank SoundBank { get; set; }
        public WaveBank WaveBank { get; set; }
        public AudioEngine Engine { get; set; }

        public SoundManager(Game game) : base(game)
        {
        }

        public override void Initialize()
        {            
            base.Initialize();
        }








        public void SetUpGameComponents()
        {
            
            // The engine is created first because both banks need it in their constructors.
            Engine = new AudioEngine(@"Content\SoundFX\RGC.xgs");

            SoundBank = new SoundBank(Engine, @"Content\SoundFX\Sound Bank.xsb");

            WaveBank = new WaveBank(Engine, @"Content\SoundFX\Wave Bank.xwb");


        }

        public void PlayCue(string cue)
        {
            SoundBank.PlayCue(cue);
        }
        public Cue GetCue(string cue)
        {
            return SoundBank.GetCue(cue);
        }
        public override void Update(GameTime gameTime)
        {
            // Skips the pump until SetUpGameComponents has created the engine.
            if (Engine != null)
            {
                Engine.Update();
            }
            base.Update(gameTime);
            
        }

    }
}
