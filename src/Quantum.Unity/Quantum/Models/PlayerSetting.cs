    /*
     * Holds one player's chosen name, skin, sub-skin, color, team and Rewired input player.
     */
    using Rewired;
    
    public class PlayerSetting
    {
        public string Name = "";
        public int SkinID;
        public int SubSkinID;
        public int ColorID;
        public int TeamID;
        public Player DevicePlayer;
    }
