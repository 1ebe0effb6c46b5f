using UnityEngine;

namespace DalsaVan
{
    public static class UISpriteExtensions
    {
        /// <summary>
        /// Shows the named sprite: from the UI atlas named atlasName, or else from the atlas that
        /// holds it (the current atlas stays when none does). makePixelPerfect sizes it as in its
        /// atlas, keepAspect gives it the sprite's width to height at its current height,
        /// hideIfMissing hides it when no atlas has it.
        /// </summary>
        public static void SetSprite(this UISprite sprite, string spriteName, bool makePixelPerfect = false, bool keepAspect = false, bool hideIfMissing = false, string atlasName = null)
        {
            UIAtlas atlas = null;
            if (atlasName != null)
            {
                atlas = SVUIManager.Instance.Atlases.Find(a => a != null && a.name == atlasName);
            }
            if (atlas == null)
            {
                atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
            }
            if (atlas != null)
            {
                sprite.atlas = atlas;
            }
            sprite.spriteName = spriteName;

            UIAtlas.Sprite atlasSprite = sprite.GetAtlasSprite();
            if (hideIfMissing)
            {
                sprite.enabled = atlasSprite != null;
            }
            if (atlasSprite == null)
            {
                return;
            }
            if (makePixelPerfect)
            {
                sprite.MakePixelPerfect();
            }
            if (keepAspect && atlasSprite.outer.height > 0f)
            {
                Vector3 scale = sprite.transform.localScale;
                scale.x = scale.y * atlasSprite.outer.width / atlasSprite.outer.height;
                sprite.transform.localScale = scale;
            }
        }
    }
}
