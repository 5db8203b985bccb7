// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Input): the game pad is driven by the input script
// that Game.Run reads from Console.In; the keyboard never has a key down.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 1 << 1, DPadLeft = 1 << 2, DPadRight = 1 << 3,
        Start = 1 << 4, Back = 1 << 5, LeftStick = 1 << 6, RightStick = 1 << 7,
        LeftShoulder = 1 << 8, RightShoulder = 1 << 9, BigButton = 1 << 11,
        A = 1 << 12, B = 1 << 13, X = 1 << 14, Y = 1 << 15,
        LeftThumbstickLeft = 1 << 21, RightTrigger = 1 << 22, LeftTrigger = 1 << 23,
        RightThumbstickUp = 1 << 24, RightThumbstickDown = 1 << 25, RightThumbstickRight = 1 << 26, RightThumbstickLeft = 1 << 27,
        LeftThumbstickUp = 1 << 28, LeftThumbstickDown = 1 << 29, LeftThumbstickRight = 1 << 30,
    }

    public enum ButtonState { Released, Pressed }

    public struct GamePadButtons
    {
        readonly Buttons b;
        internal GamePadButtons(Buttons held) { b = held; }
        ButtonState S(Buttons x) { return (b & x) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        public ButtonState A { get { return S(Buttons.A); } }
        public ButtonState B { get { return S(Buttons.B); } }
        public ButtonState X { get { return S(Buttons.X); } }
        public ButtonState Y { get { return S(Buttons.Y); } }
        public ButtonState Start { get { return S(Buttons.Start); } }
        public ButtonState Back { get { return S(Buttons.Back); } }
        public ButtonState BigButton { get { return S(Buttons.BigButton); } }
        public ButtonState LeftShoulder { get { return S(Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return S(Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return S(Buttons.LeftStick); } }
        public ButtonState RightStick { get { return S(Buttons.RightStick); } }
    }

    public struct GamePadDPad
    {
        readonly Buttons b;
        internal GamePadDPad(Buttons held) { b = held; }
        ButtonState S(Buttons x) { return (b & x) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        public ButtonState Up { get { return S(Buttons.DPadUp); } }
        public ButtonState Down { get { return S(Buttons.DPadDown); } }
        public ButtonState Left { get { return S(Buttons.DPadLeft); } }
        public ButtonState Right { get { return S(Buttons.DPadRight); } }
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 left, Vector2 right) : this() { Left = left; Right = right; }
        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        public GamePadTriggers(float left, float right) : this() { Left = left; Right = right; }
        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    public struct GamePadState
    {
        readonly Buttons held;

        internal GamePadState(bool connected, Buttons held) : this()
        {
            this.held = held;
            IsConnected = connected;
            Buttons = new GamePadButtons(held);
            DPad = new GamePadDPad(held);
            // Each stick axis here is exactly -1, 0 or 1, set only by the LeftThumbstick and
            // RightThumbstick direction flags, and opposite flags cancel to 0. In XNA the sticks
            // give analog positions, and these direction flags are derived from those positions.
            ThumbSticks = new GamePadThumbSticks(
                Stick(held, Input.Buttons.LeftThumbstickLeft, Input.Buttons.LeftThumbstickRight, Input.Buttons.LeftThumbstickDown, Input.Buttons.LeftThumbstickUp),
                Stick(held, Input.Buttons.RightThumbstickLeft, Input.Buttons.RightThumbstickRight, Input.Buttons.RightThumbstickDown, Input.Buttons.RightThumbstickUp));
            // Triggers are only 0 or 1 here, set by the trigger flags, where XNA reports analog
            // pressure.
            Triggers = new GamePadTriggers((held & Input.Buttons.LeftTrigger) != 0 ? 1f : 0f, (held & Input.Buttons.RightTrigger) != 0 ? 1f : 0f);
        }

        static Vector2 Stick(Buttons h, Buttons left, Buttons right, Buttons down, Buttons up)
        {
            float x = ((h & right) != 0 ? 1f : 0f) - ((h & left) != 0 ? 1f : 0f);
            float y = ((h & up) != 0 ? 1f : 0f) - ((h & down) != 0 ? 1f : 0f);
            return new Vector2(x, y);
        }

        public bool IsConnected { get; private set; }
        public GamePadButtons Buttons { get; private set; }
        public GamePadDPad DPad { get; private set; }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadTriggers Triggers { get; private set; }
        public bool IsButtonDown(Buttons button) { return (held & button) == button && button != 0; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public static class GamePad
    {
        internal static Buttons Held;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // Only PlayerIndex.One reports a connected pad, holding the scripted buttons. XNA
            // reports whichever controllers are actually attached.
            return playerIndex == PlayerIndex.One ? new GamePadState(true, Held) : new GamePadState(false, 0);
        }

        /// <summary>
        /// This stub ignores its arguments and always returns true, even for a disconnected player.
        /// XNA returns false when the motors could not be set, as for an absent controller.
        /// </summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { return true; }
    }

    // The input script: "N" holds nothing for N frames, "N Control ..." holds those Buttons for N
    // frames, "shot" prints the next frame; blank lines and "#" lines are skipped. One more frame
    // (empty) runs after the last line, carrying a trailing "shot".
    internal static class InputScript
    {
        internal struct Frame { public Buttons Held; public bool Shot; }

        public static List<Frame> Read(TextReader reader)
        {
            List<Frame> frames = new List<Frame>();
            bool shot = false;
            string line;
            int lineNo = 0;
            while ((line = reader.ReadLine()) != null)
            {
                lineNo++;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.Equals("shot", StringComparison.OrdinalIgnoreCase)) { shot = true; continue; }
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                int n;
                if (!int.TryParse(parts[0], out n) || n < 0)
                    throw new FormatException("Input script line " + lineNo + ": expected a frame count or \"shot\", got \"" + line + "\".");
                Buttons held = 0;
                for (int i = 1; i < parts.Length; i++)
                {
                    Buttons b;
                    if (!char.IsLetter(parts[i][0]) || !Enum.TryParse(parts[i], true, out b))
                        throw new FormatException("Input script line " + lineNo + ": unknown control \"" + parts[i] + "\".");
                    held |= b;
                }
                for (int i = 0; i < n; i++)
                {
                    frames.Add(new Frame { Held = held, Shot = shot });
                    shot = false;
                }
            }
            frames.Add(new Frame { Held = 0, Shot = shot });
            return frames;
        }
    }
}
