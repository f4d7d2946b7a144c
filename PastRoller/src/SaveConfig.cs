/*
 * Keeps the game's graphics settings as integer values keyed by option type, starts each one at a
 * fixed default, and stores them as XML through the shared storage device. Save removes any
 * existing file and then writes the dictionary as a SaveConfigData array of ConfigItem pairs. Load
 * reads that array back and overwrites only the options it contains. The resolution option's
 * integer is cast to the Resolution enum and looked up in a table of pixel sizes, so its value
 * must stay within that enum's range.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Storage;
using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.IO;

namespace PastRoller
{
	public class ConfigItem
	{
		public enum OptionType
		{
			resolution = 1,
			effectDetail,
			lightingDetail,
			anisotropy,
			postProcessingDetail,
			shadowDetail,
			shadowQuality,
			textureSampling,
		}
		
		/// <summary>
		/// Members start at 1, so the integer stored for the resolution option maps straight to a
		/// member; the default of 7 selects res1280x720.
		/// </summary>
		public enum Resolution
		{
			res640x480 = 1,
			res800x600,
			res1024x600,
			res1024x768,
			res1152x648,
			res1152x864,
			res1280x720,
			res1280x768,
			res1280x800,
			res1280x960,
			res1280x1024,
		}
    	
		// NOTE xml serialization requires the parameter less constructor
		public ConfigItem()
		{
		}

		public ConfigItem(OptionType optionType, int value)
		{
			ConfigOptionType = optionType;
			Value = value;
		}


		/// <summary>
		/// XmlSerializer uses these property names as element names, so renaming them stops older
		/// saved files from loading their values.
		/// </summary>
		public OptionType ConfigOptionType { get; set; }
		public int Value { get; set; }
	}
	
    public class SaveConfig
    {
        public const string SaveConfigContainerName = "SaveConfig";
        public const string SaveConfigFileName = "SaveConfig.sav";

        Dictionary<ConfigItem.OptionType, int> _optionTypeValues;
        Dictionary<ConfigItem.Resolution, Vector2> _resolutionValues;

        public SaveConfig()
        {
            _optionTypeValues = new Dictionary<ConfigItem.OptionType, int>();
            _resolutionValues = new Dictionary<ConfigItem.Resolution, Vector2>();

        	foreach (var type in Enum.GetValues(typeof(ConfigItem.OptionType)))
			{
				// Every option type gets an entry here, so GetConfigValue finds every defined
				// member; the casts are needed because Enum.GetValues yields boxed values.
				_optionTypeValues.Add((ConfigItem.OptionType)type, GetDefaultValue((ConfigItem.OptionType)type));
			}

			// initialize resolution values
			_resolutionValues.Add(ConfigItem.Resolution.res640x480, new Vector2(640, 480));
			_resolutionValues.Add(ConfigItem.Resolution.res800x600, new Vector2(800, 600));
			_resolutionValues.Add(ConfigItem.Resolution.res1024x600, new Vector2(1024, 600));
			_resolutionValues.Add(ConfigItem.Resolution.res1024x768, new Vector2(1024, 768));
			_resolutionValues.Add(ConfigItem.Resolution.res1152x648, new Vector2(1152, 648));
			_resolutionValues.Add(ConfigItem.Resolution.res1152x864, new Vector2(1152, 864));
			_resolutionValues.Add(ConfigItem.Resolution.res1280x720, new Vector2(1280, 720));
			_resolutionValues.Add(ConfigItem.Resolution.res1280x768, new Vector2(1280, 768));
			_resolutionValues.Add(ConfigItem.Resolution.res1280x800, new Vector2(1280, 800));
			_resolutionValues.Add(ConfigItem.Resolution.res1280x960, new Vector2(1280, 960));
			_resolutionValues.Add(ConfigItem.Resolution.res1280x1024, new Vector2(1280, 1024));
		}

        public int GetConfigValue(ConfigItem.OptionType optionType)
        {
            return _optionTypeValues[optionType];
        }

        public void SetConfigValue(ConfigItem.OptionType optionType, int value)
        {
            // The indexer replaces the stored value without checking its range.
            _optionTypeValues[optionType] = value;
        }

		public Vector2 GetResolution()
		{
			// For example, the default 7 casts to res1280x720, which gives Vector2(1280, 720); a
			// stored value outside 1 to 11 has no key in the table and throws
			// KeyNotFoundException.
			return _resolutionValues[(ConfigItem.Resolution)_optionTypeValues[ConfigItem.OptionType.resolution]];
		}
		
		private int GetDefaultValue(ConfigItem.OptionType optionType)
		{
			switch (optionType)
			{
			case ConfigItem.OptionType.anisotropy:
				return 4;
			case ConfigItem.OptionType.effectDetail:
				return 1;
			case ConfigItem.OptionType.lightingDetail:
				return 2;
			case ConfigItem.OptionType.postProcessingDetail:
				return 2;
			case ConfigItem.OptionType.resolution:
				return 7;
			case ConfigItem.OptionType.shadowDetail:
				return 2;
			case ConfigItem.OptionType.shadowQuality:
				return 1;
			case ConfigItem.OptionType.textureSampling:
				return 3;
			}

		    // Every defined option has a case above, so only an undefined enum value reaches this
		    // line.
		    return 0;
		}

        public void Load()
        {
            if (Application.Storage.SharedDevice.IsReady)
            {
                if (Application.Storage.SharedDevice.FileExists(SaveConfigContainerName, SaveConfigFileName))
                {
                    // If the device isn't ready or no file exists, the defaults set by the
                    // constructor stay in place.
                    Application.Storage.SharedDevice.Load(SaveConfigContainerName, SaveConfigFileName, LoadSaveConfig);
                }
            }
        }

        void LoadSaveConfig(Stream stream)
        {
            var ser = new XmlSerializer(typeof(SaveConfigData));
            LoadSaveConfigData((SaveConfigData)ser.Deserialize(stream));
        }

        public void Save()
        {
            if (Application.Storage.SharedDevice.IsReady)
            {
                if (Application.Storage.SharedDevice.FileExists(SaveConfigContainerName, SaveConfigFileName))
                {
                    // The old file is deleted first, then SaveConfigD writes the current values as
                    // a new file.
                    Application.Storage.SharedDevice.Delete(SaveConfigContainerName, SaveConfigFileName);
                }

                Application.Storage.SharedDevice.Save(SaveConfigContainerName, SaveConfigFileName, SaveConfigD);
            }
        }

        void SaveConfigD(Stream stream)
        {
            var ser = new XmlSerializer(typeof(SaveConfigData));
            ser.Serialize(stream, ToSaveConfigData());
        }

        public SaveConfigData ToSaveConfigData()
        {
            var saveConfigData = new SaveConfigData();

            // The array length is the enum's member count, which matches the one entry per member
            // that the constructor adds; items follow the dictionary's enumeration order.
            var optionTypesCount = Enum.GetValues(typeof(ConfigItem.OptionType)).Length;
            saveConfigData.ConfigItems = new ConfigItem[optionTypesCount];
            var index = 0;
            foreach (var item in _optionTypeValues)
            {
                saveConfigData.ConfigItems[index++] = new ConfigItem(item.Key, item.Value);
            }

            return saveConfigData;
        }

        public void LoadSaveConfigData(SaveConfigData data)
        {
            foreach (var item in data.ConfigItems)
            {
                // Options missing from the file keep their current values, and if an option
                // appears twice, the later entry wins.
                _optionTypeValues[item.ConfigOptionType] = item.Value;
            }
        }
    }
}
