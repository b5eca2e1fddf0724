namespace MapEdit.map
{
    /// <summary>
    /// Names of the editor's drawing layers, as MapEditDraw tints them.
    /// </summary>
    public enum LayerNames
    {
        light, lightFarAway, effectBehindPlayers, effectInFrontOfPlayers, effectBehindBloom,
        lightNear, lightFar, fogFront, fogBack, fogParallax, stuffFront, stuffBack, stuffParallax,
        skyParallax, behindPlayer, skyBehindParallax, blood, inFrontOfPlayer, skyFrontOfPlayer,
        bloodHard, bloodHardFrontOfPlayer, cam, marker, basic, frontOfEvenEffects, lightFarFarAway
    }
}
