namespace Assets.Scripts
{
    public static class Utils
    {
        /// <summary>
        /// Radius of the part each tool places, from the scales the Create methods give to 1-unit
        /// sprites.
        /// </summary>
        public static float GetRadiusOfAction(ActionType action)
        {
            switch (action)
            {
                case ActionType.Wheel:
                    return 0.4f;
                case ActionType.Roll:
                    return 0.3f;
                case ActionType.Rocket:
                    return Rocket.RocketSize / 2;
                default:
                    // Anchor and Move place or drag an anchor of scale 0.5.
                    return 0.25f;
            }
        }
    }
}
