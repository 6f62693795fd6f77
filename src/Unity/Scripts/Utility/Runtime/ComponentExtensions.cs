/*
 * Turns a PlayerSkin's base, subskin and color IDs into asset references by indexing Game.Assets
 * directly, so each ID must be in range.
 */
using Quantum;

    public static class ComponentExtensions {
        public static PlayerSkinReferences GetReferences(this PlayerSkin skin) {
            var baseSkin = Game.Assets.CharacterSkins[skin.BaseSkinID];
            return new PlayerSkinReferences() {
                BaseSkin = baseSkin,
                Subskin = baseSkin.Subskins[skin.SubSkinID],
                Color = Game.Assets.ColorSkins[skin.ColorID]
            };
        }
    }
