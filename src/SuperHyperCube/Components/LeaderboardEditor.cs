/*
 * Shows a ten-entry leaderboard on the game-over screen and lets the player enter three initials
 * for a new score. Initialize loads the board from Leaderboard.xml, or builds a default board if
 * the file is missing or cannot be read. On the first Update of a game-over screen, the player's
 * score is inserted, the board is sorted and cut back to ten entries. Later updates edit the
 * entry's name one letter at a time, and PostDraw draws the table and makes the entry being edited
 * blink. DisposeInternal writes the board back to the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms.VisualStyles;

namespace SuperHyperCube.Components
{
    /// <summary>
    /// Shows the leaderboard after a game, lets the player enter initials for a new high score
    /// and persists the leaderboard.
    /// </summary>
    [AutoLoad]
    class LeaderboardEditor : Component
    {

        /// <summary>
        /// The fields carry the editing state across frames. currentLeader is null until a
        /// game-over screen starts an entry. letterPosition runs from 0 to 2 while initials are
        /// entered, and 3 means editing is done. sinceAppeared drives the fade-in in PostDraw.
        /// </summary>
        Leaderboard board;
        Leader currentLeader;
        int letterPosition;
        char letter;
        TimeSpan sinceAppeared;
        TVViewport viewport;

        /// <summary>
        /// Gets or sets the game state service.
        /// </summary>
        [ServiceDependency]
        public IGameState GameState { private get; set; }

        /// <summary>
        /// Gets or sets the font manager.
        /// </summary>
        [ServiceDependency]
        public IFontManager FontManager { private get; set; }

        /// <summary>
        /// Gets or sets the input state service.
        /// </summary>
        [ServiceDependency]
        public IInputState InputState { private get; set; }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="core">A reference to the game core.</param>
        public LeaderboardEditor(ComponentFramework.ICore core)
            : base(core)
        {
        }

        /// <summary>
        /// Loads the leaderboard, or creates a default one.
        /// </summary>
        public override void Initialize()
        {
            viewport = Core.Engine.GetViewport();
            // readFail is true if the file is missing. The catch below also sets it when
            // deserialization throws, so both cases fall through to the default board.
            var readFail = !File.Exists("Leaderboard.xml");
            if (!readFail)
            {
                try
                {
                    using (var stream = File.OpenRead("Leaderboard.xml"))
                        board = new XmlSerializer(typeof(Leaderboard)).Deserialize(stream) as Leaderboard;
                }
                catch (Exception)
                {
                    readFail = true;
                }
            }
            if (readFail)
            {
                // The default board has ten entries scored 9 down to 0, so Update's
                // add-then-remove-at-10 step has exactly eleven entries to trim.
                board = new Leaderboard
                {
                    Entries = new List<Leader>
                    {
                        new Leader("AAA", 9),
                        new Leader("AAA", 8),
                        new Leader("AAA", 7),
                        new Leader("AAA", 6),
                        new Leader("AAA", 5),
                        new Leader("AAA", 4),
                        new Leader("AAA", 3),
                        new Leader("AAA", 2),
                        new Leader("AAA", 1),
                        new Leader("AAA", 0)
                    }                    
                };
            }
        }

        /// <summary>
        /// Updates the leaderboard entry.
        /// </summary>
        /// <param name="elapsedTime">The time since the last update.</param>
        public override void Update(TimeSpan elapsedTime)
        {
            if (GameState.Screen != GameScreen.GameOver)
                return;
            // currentLeader is null only on the first game-over frame, or after the player
            // confirmed the last entry. The insertion below therefore runs once per game over.
            if (currentLeader == null)
            {
                sinceAppeared = TimeSpan.Zero;
                currentLeader = new Leader("A", GameState.Score);
                board.Entries.Add(currentLeader);
                board.Entries.Sort();
                // This drops the eleventh entry after sorting. It needs at least ten entries
                // before the add, or the call throws.
                board.Entries.RemoveAt(10);
                letterPosition = 0;
                letter = 'A';
                // If the new entry sorted into the removed slot, it is no longer on the board.
                // letterPosition jumps to 3, so name entry is skipped and the player only has to
                // confirm.
                if (!board.Entries.Contains(currentLeader))
                    letterPosition = 3;
            }
            sinceAppeared += elapsedTime;
            
            if (letterPosition < 3)
            {
                if (InputState.RotateRight == ButtonAction.Pressed ||
                    InputState.RollForwards == ButtonAction.Pressed)
                {
                    // Letters wrap in both directions: 'Z' goes to 'A' here, and 'A' goes to 'Z'
                    // below.
                    letter++;
                    if (letter > 'Z')
                        letter = 'A';
                }
                if (InputState.RotateLeft == ButtonAction.Pressed ||
                    InputState.RollBackwards == ButtonAction.Pressed)
                {
                    letter--;
                    if (letter < 'A')
                        letter = 'Z';
                }
                if (InputState.Drop == ButtonAction.Pressed)
                {
                    // Confirming the first or second letter appends a new 'A' and resets the
                    // cycling letter. Confirming the third only advances to 3, so the name stays
                    // three characters long. For example, pressing right twice shows "C", Drop
                    // gives "CA", and the next letter is then edited at position 1.
                    if (letterPosition != 2)
                    {
                        letter = 'A';
                        currentLeader.Name += letter;
                    }
                    letterPosition++;
                }
                // This writes the current letter into its slot on every frame, so the name always
                // shows the letter being cycled.
                if (letterPosition < 3)
                    currentLeader.Name = currentLeader.Name.Remove(letterPosition, 1).Insert(letterPosition, letter.ToString());
            }
            else
            {
                if (InputState.Drop == ButtonAction.Pressed ||
                    InputState.Start == ButtonAction.Pressed)
                {
                    // Clearing currentLeader lets the next game over insert a fresh entry.
                    currentLeader = null;
                    GameState.Screen = GameScreen.PressStart;
                }
            }
        }

        public override void PostDraw()
        {
            if (GameState.Screen != GameScreen.GameOver)
                return;

            // Alpha ramps with time on this screen and clamps at 255 after one second. At 0.5 s it
            // is 127.
            var scoreColor = Color.FromArgb((int)MathHelper.Clamp(255 * sinceAppeared.TotalSeconds, 0, 255), 255, 255, 255);
            var linePosition = new TV_2DVECTOR(0, -viewport.GetHeight() / 3f);
            // The title starts a third of the viewport height above the center. Its returned
            // height is added twice, which leaves a blank gap before the entries.
            linePosition.y += FontManager.DrawLine("MASTERS OF ROTATION!",
                HorizontalAlignment.Center, VerticalAlignment.Center,
                linePosition, scoreColor).y * 2;
            // blinkPhase advances 0.25 per PostDraw call and wraps at 2π, so one blink cycle takes
            // about 25 frames.
            blinkPhase += 0.25;
            if (blinkPhase > Math.PI * 2)
                blinkPhase -= Math.PI * 2;
            foreach (var leader in board.Entries)
            {
                // Only the entry still being named blinks. sin·127+192 spans 65 to 319 and is
                // clamped to 65–255.
                var otherColor = letterPosition < 3 && leader == currentLeader ?
                    Color.FromArgb((int)MathHelper.Clamp(Math.Sin(blinkPhase) * 127 + 192, 0, 255), 255, 255, 255) :
                    scoreColor;
                linePosition.y += FontManager.DrawLine("{0} - {1} pts".Fmt(leader.Name, leader.Score),
                    HorizontalAlignment.Center, VerticalAlignment.Center,
                    linePosition, otherColor).y;
            }
        }
        private double blinkPhase;
        /// <summary>
        /// The board is saved when the component is disposed. Any exception from serialization or
        /// file creation is caught, so disposal itself does not fail.
        /// </summary>
        protected override void DisposeInternal()
        {
            try
            {
                var ser = new XmlSerializer(typeof(Leaderboard));
                using (var stream = File.Create("Leaderboard.xml"))
                    ser.Serialize(stream, board);
            }
            catch (Exception)
            {
            }
        }
    }
}
