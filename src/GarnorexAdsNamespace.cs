// Imported by GameData and GameControllerMarket; nothing in it is needed.
namespace Garnorex.Ads.GarnorexAds
{
}
