/*
 * Sends an achievement unlock to the store chosen by CurrentPlatform, which starts as NONE, so
 * unlocks are ignored until a platform is set.
 */
using SpiffyBit.EpicOnlineServices;

public static class AchievementSystem {

    public static StorePlatform CurrentPlatform = StorePlatform.NONE;
    
    public static void UnlockAcheivement( string id ) {
        if( CurrentPlatform == StorePlatform.NONE ) return;
        
        
        if( CurrentPlatform == StorePlatform.STEAM ) UnlockSteamAchievement( id );
        if( CurrentPlatform == StorePlatform.EPIC ) UnlockEpicAchievement( id );
    }

    static private void UnlockSteamAchievement( string id ) {
        Steamworks.SteamUserStats.SetAchievement( id );
        // Uploads the change to Steam, since SetAchievement alone only changes local state.
        Steamworks.SteamUserStats.StoreStats();
    }

    static private void UnlockEpicAchievement( string id ) {
        EpicAchievements.UnlockAchievement( id );
    }
}
