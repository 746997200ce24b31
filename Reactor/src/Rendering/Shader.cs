/*
 * Holds an effect asset name and, once LoadContent runs, the Effect loaded for it through
 * ReactorContent; the name must be set, by the string constructor or the field, before
 * LoadContent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reactor.Content;

namespace Reactor.Rendering
{
    // Loads a shader and calls all parameters.
    public class Shader
    {
        public string shaderAsset;
        public Effect shaderEffect;

        public Shader()
        {
        }

        public Shader(string asset)
        {
            shaderAsset = asset;
        }

        public void LoadContent()
        {            
            shaderEffect = Reactor.Content.ReactorContent.LoadEffect(shaderAsset);
        }

        public void SetParameters()
        {

        }
    }
}
