// Stand-in for the publisher SDK's AdType enum: the ad kinds the game reacts to.
public enum AdType
{
    AdInterstitial,
    REWARD
}
