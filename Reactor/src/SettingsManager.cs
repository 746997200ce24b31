/*
 * Loads the engine settings lazily the first time EngineSettings is read. If engine.ini does not
 * exist, a default object set to 1280x720 is written to it as indented XML. Otherwise the file is
 * deserialized. Later reads return the cached object without reading the file again.
 */
using Reactor.Content;
using System.Xml;
using System.Xml.Serialization;

namespace Reactor
{
    namespace Managers
    {
        public static class SettingsManager
        {
            static EngineOptionData _engineSettings;
            public static EngineOptionData EngineSettings
            {
                get
                {
                    if (_engineSettings == null)
                    {
                        if (!ReactorIO.FileExists("engine.ini"))
                        {
                            XmlWriterSettings settings = new XmlWriterSettings();
                            settings.Indent = true;
                            var fs = ReactorIO.WriteFile("engine.ini");
                            XmlWriter writer = XmlWriter.Create(fs, settings);
                            XmlSerializer x = new XmlSerializer(typeof(EngineOptionData));

                            _engineSettings = new EngineOptionData();
                            // These values replace the class's 1600x960 field defaults, so a newly
                            // created file holds 1280x720.
                            _engineSettings.ScreenHeight = 720;
                            _engineSettings.ScreenWidth = 1280;
                            x.Serialize(writer, _engineSettings);
                            writer.Close();
                            fs.Close();
                        }
                        else
                        {
                            using var fs = Reactor.Content.ReactorIO.ReadFile("engine.ini");
                            using var reader = XmlReader.Create(fs);
                            XmlSerializer x = new XmlSerializer(typeof(EngineOptionData));

                            // If the result is not an EngineOptionData, "as" gives null, the cache
                            // stays empty, and the next read loads the file again. Malformed XML
                            // makes Deserialize throw.
                            _engineSettings = x.Deserialize(reader) as EngineOptionData;
                            reader.Close();
                            fs.Close();
                        }
                    }
                    return _engineSettings;
                }
            }
        }   
        /// <summary>
        /// XmlSerializer writes these public fields as elements. An element missing from the file
        /// leaves the field at its initializer value, such as 1600x960 for the screen size.
        /// </summary>
        public class EngineOptionData
        {
           public  bool bIsFullScreen;
            public int ScreenWidth = 1600;
            public int ScreenHeight = 960;
            public bool bDisableSFX;
            public bool bDisableMusic;
        }
    }
}
