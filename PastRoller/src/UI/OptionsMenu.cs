/*
 * Shows a settings screen with one button per ConfigItem.OptionType on the left and the text of
 * its current value on a label to its right. When the screen gains focus, the stored values are
 * read from the game's save config. Moving the left stick sideways steps the focused option's
 * value through the allowed values built in InitOptionValues, at most once per 0.2 s, and updates
 * its label. Pressing back writes every selected value into the save config, tells the application
 * to update SunBurn and saves. The button and label arrays are indexed by the option type's
 * numeric value minus one.
 */
namespace PastRoller.UI
{
    using System;
    using System.Collections.Generic;
    using Indiefreaks.Xna.Core;
    using Indiefreaks.Xna.Input;
    using Indiefreaks.Xna.Rendering.Gui;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Input;
    using SynapseGaming.LightingSystem.Core;
    using Vector2 = Microsoft.Xna.Framework.Vector2;
    using Color = Microsoft.Xna.Framework.Color;
    using Application = Indiefreaks.Xna.Core.Application;
    using LannoRix.Utils;

    public class OptionsMenu : Screen, IContentHost
    {
        /// <summary>
        /// Minimum seconds of accumulated game time between two value changes made with the stick.
        /// </summary>
        private const float defaultOptionElapsedTime = 0.2f;
        private readonly Image _backgroundImage;
        private readonly OptionMenuButton[] _optionButtons;
        private readonly Label[] _optionLabels;
        private ConfigItem.OptionType _currentOptionType;
        /// <summary>
        /// For each option type, maps a stored config value to the text shown for it; a value can
        /// be selected only if it is a key here.
        /// </summary>
        private Dictionary<ConfigItem.OptionType, Dictionary<int, string>> optionValues;
        /// <summary>
        /// Values being edited, keyed by option type. The map is built on FocusAcquired, so it is
        /// null until the screen first gains focus, yet HandleInput and OnBackButtonPressed both
        /// read it.
        /// </summary>
        private Dictionary<ConfigItem.OptionType, int> selectedOptionValues;

        private float currentOptionElapsedTime;

        public OptionsMenu()
            : base(true, true, GameApplication.PlayerInput)
        {
            Alpha = 0;
            _currentOptionType = ConfigItem.OptionType.resolution;

            InitOptionValues();

            // A one-pixel texture tinted black at 75% opacity; LoadContent scales it to the back
            // buffer size so it dims the whole screen behind the menu.
            _backgroundImage = new Image("Textures/UI/1pixel")
            {
                Color = Color.Black * 0.75f,
            };

            Add(_backgroundImage);

            var optionTypes = Enum.GetValues(typeof(ConfigItem.OptionType));

            _optionButtons = new OptionMenuButton[optionTypes.Length];
            _optionLabels = new Label[optionTypes.Length];

            var index = 0;
            foreach (ConfigItem.OptionType item in optionTypes)
            {
                // Option type values must run from 1 up to the number of option types with no
                // gaps, because this index goes into arrays of that length. E.g. value 1 lands at
                // index 0 and is drawn at Y 240, and value 3 is drawn at Y 320.
                index = (int)item - 1;
                _optionButtons[index] = new OptionMenuButton(GameTools.localize(Enum.GetName(typeof(ConfigItem.OptionType), item)))
                {
                    X = 70,
                    Y = 240 + 40 * index,
                    Scale = new Vector2(1, 1),
                };

                _optionButtons[index].FocusAcquired += OnItemFocus;
                // Holds the option type's numeric value so OnItemFocus can turn the focused button
                // back into its option type.
                _optionButtons[index].Tag = (int)item;

                Add(_optionButtons[index]);

                // The label sits 800 pixels right of its button and 20 lower, in the same row.
                _optionLabels[index] = new Label("Fonts/04b03b", "")
                {
                    X = 870,
                    Y = 240 + 40 * index + 20,
                    Scale = new Vector2(1, 1)
                };

                Add(_optionLabels[index]);
            }

            // Register handlers for events.
            BackButtonPressed += OnBackButtonPressed;
            FocusAcquired += OnFocusAcquired;
        }

        // Destructor is called to unregister events.
        ~OptionsMenu()
        {
            BackButtonPressed -= OnBackButtonPressed;
            FocusAcquired -= OnFocusAcquired;
        }

        private void OnBackButtonPressed(object sender, EventArgs e)
        {
            var saveConfig = ((GameApplication)Application.GameState.Application).SaveConfig;

            // The values go into the config before UpdateSunBurn and Save run.
            foreach (var kvp in selectedOptionValues)
            {
                saveConfig.SetConfigValue(kvp.Key, kvp.Value);
            }

            ((GameApplication)Application.GameState.Application).UpdateSunBurn();

            saveConfig.Save();
        }

        private void OnFocusAcquired(object sender, EventArgs e)
        {
            // Rebuilding on each focus shows the stored values and discards any stick changes that
            // were not saved.
            InitSelectedOptionValues();
        }

        private void InitOptionValues()
        {
            optionValues = new Dictionary<ConfigItem.OptionType, Dictionary<int, string>>();

            // Resolution
            var resolutionTypes = Enum.GetValues(typeof(ConfigItem.Resolution));
            var resolutions = new Dictionary<int, string>();

            foreach (ConfigItem.Resolution item in resolutionTypes)
            {
                resolutions.Add((int)item, GameTools.localize(Enum.GetName(typeof(ConfigItem.Resolution), item)));
            }

            optionValues.Add(ConfigItem.OptionType.resolution, resolutions);

            // EffectDetail/LightingDetail/PostProcessingDetail/ShadowDetail
            var detailPreferenceTypes = Enum.GetValues(typeof(DetailPreference));
            var detailPreferenceValues = new Dictionary<int, string>();

            foreach (DetailPreference item in detailPreferenceTypes)
            {
                detailPreferenceValues.Add((int)item, GameTools.localize(Enum.GetName(typeof(DetailPreference), item)));
            }

            optionValues.Add(ConfigItem.OptionType.effectDetail, detailPreferenceValues);
            // The first detail type uses this dictionary itself and the other three get copies, so
            // each option type has its own dictionary.
            optionValues.Add(ConfigItem.OptionType.lightingDetail, new Dictionary<int, string>(detailPreferenceValues));
            optionValues.Add(ConfigItem.OptionType.postProcessingDetail, new Dictionary<int, string>(detailPreferenceValues));
            optionValues.Add(ConfigItem.OptionType.shadowDetail, new Dictionary<int, string>(detailPreferenceValues));

            // Anisotropy
            optionValues.Add(ConfigItem.OptionType.anisotropy, new Dictionary<int, string>
                                                                   {
                                                                       { 1, "1" }, 
                                                                       { 2, "2" }, 
                                                                       { 4, "4" }, 
                                                                       { 8, "8" }, 
                                                                       { 16, "16" }, 
                                                                   });

            // ShadowQuality
            optionValues.Add(ConfigItem.OptionType.shadowQuality, new Dictionary<int, string>
                                                                   {
                                                                       { 0, "0" }, 
                                                                       { 1, "1" }, 
                                                                       { 2, "2" }, 
                                                                       { 3, "3" }, 
                                                                       { 4, "4" }, 
                                                                       { 5, "5" }, 
                                                                   });

            // TextureSampling
            var samplingPreferenceTypes = Enum.GetValues(typeof(SamplingPreference));
            var samplingPreferenceValues = new Dictionary<int, string>();

            foreach (SamplingPreference item in samplingPreferenceTypes)
            {
                samplingPreferenceValues.Add((int)item, GameTools.localize(Enum.GetName(typeof(SamplingPreference), item)));
            }

            optionValues.Add(ConfigItem.OptionType.textureSampling, samplingPreferenceValues);
        }

        private void InitSelectedOptionValues()
        {
            selectedOptionValues = new Dictionary<ConfigItem.OptionType, int>();

            var configTypes = Enum.GetValues(typeof(ConfigItem.OptionType));

            foreach (ConfigItem.OptionType item in configTypes)
            {
                // Each stored value must be a key in that option type's dictionary in
                // optionValues, or the label lookup below throws KeyNotFoundException.
                selectedOptionValues.Add(item, ((GameApplication)Application.GameState.Application).SaveConfig.GetConfigValue(item));
            }

            foreach (ConfigItem.OptionType item in configTypes)
            {
                _optionLabels[(int)item - 1].Text = optionValues[item][selectedOptionValues[item]];
            }
        }

        void OnItemFocus(object sender, EventArgs e)
        {
            _currentOptionType = (ConfigItem.OptionType)((MenuButton)sender).Tag;
        }

        public override void HandleInput(PlayerInput input, GameTime gameTime)
        {
            // Time keeps adding up while nothing changes, so after a pause the first stick push
            // acts at once.
            currentOptionElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (currentOptionElapsedTime >= defaultOptionElapsedTime)
            {
                if (input.ThumbSticks.LeftStick.X != 0) // left stick left or right
                {
                    var selectedValue = selectedOptionValues[_currentOptionType];

                    if (input.ThumbSticks.LeftStick.X < 0) // left stick left
                    {
                        // Detail options step the other way from the rest: left raises the stored
                        // value by 1 and right lowers it. Anisotropy halves or doubles, and all
                        // other types move down or up by 1.
                        switch (_currentOptionType)
                        {
                            case ConfigItem.OptionType.effectDetail:
                            case ConfigItem.OptionType.lightingDetail:
                            case ConfigItem.OptionType.postProcessingDetail:
                            case ConfigItem.OptionType.shadowDetail:
                                selectedValue++;
                                break;
                            case ConfigItem.OptionType.anisotropy:
                                // Integer halving, so 4 becomes 2 and 1 becomes 0, which is not a
                                // key and is rejected below.
                                selectedValue /= 2;
                                break;
                            default:
                                selectedValue--;
                                break;
                        }
                    }
                    else if (input.ThumbSticks.LeftStick.X > 0)
                    {
                        switch (_currentOptionType)
                        {
                            case ConfigItem.OptionType.effectDetail:
                            case ConfigItem.OptionType.lightingDetail:
                            case ConfigItem.OptionType.postProcessingDetail:
                            case ConfigItem.OptionType.shadowDetail:
                                selectedValue--;
                                break;
                            case ConfigItem.OptionType.anisotropy:
                                selectedValue *= 2;
                                break;
                            default:
                                selectedValue++;
                                break;
                        }
                    }

                    // A stepped value is kept only if it is one of the option's keys, so the value
                    // stops at the ends of its range. E.g. anisotropy 16 pushed right gives 32,
                    // which is rejected and leaves the selection and label unchanged.
                    foreach (KeyValuePair<int, string> pair in optionValues[_currentOptionType])
                    {
                        if (pair.Key == selectedValue)
                        {
                            selectedOptionValues[_currentOptionType] = selectedValue;
                            _optionLabels[(int)_currentOptionType - 1].Text = optionValues[_currentOptionType][selectedValue];
                            // The timer restarts only after an accepted change, so holding the
                            // stick at the end of a range re-tests on every call without waiting.
                            currentOptionElapsedTime = 0f;
                            break;
                        }
                    }
                }
            }

            // Runs on every call, whether or not a value changed.
            base.HandleInput(input, gameTime);
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // Every element added to the screen is also added to the catalogue passed in.
            catalogue.Add(_backgroundImage);

            foreach (MenuButton item in _optionButtons)
            {
                catalogue.Add(item);
            }

            foreach (Label item in _optionLabels)
            {
                catalogue.Add(item);
            }

            // The scale is in pixels because the texture is one pixel, so a 1280×720 preferred
            // back buffer gives a scale of (1280, 720).
            _backgroundImage.Scale = new Vector2(Application.Graphics.PreferredBackBufferWidth, Application.Graphics.PreferredBackBufferHeight);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
