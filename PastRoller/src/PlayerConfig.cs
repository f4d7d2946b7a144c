/*
 * Tuning constants for player motion, grouped by action. High jump uses larger speed, height and
 * smoothing than jump. Shrink scales below 1 and expand above 1, both over 8 steps.
 */
namespace PastRoller
{

    class PlayerConfig
    {
        public const float Speed = 30;
        public const float RollingSpeed = 15;
        public const float JumpSpeed = 36;
        public const float JumpHeight = 5;
        public const float JumpSmooth = 30;
        public const float HighJumpSpeed = 45;
        public const float HighJumpHeight = 9;
        public const float HighJumpSmooth = 38;
        public const float ShrinkSpeed = 50;
        public const float ShrinkSteps = 8.0f;
        public const float ShrinkScale = 0.9f;
        public const float ExpandSpeed = 75;
        public const float ExpandSteps = 8.0f;
        public const float ExpandScale = 1.07f;
        public const float DeathZoneOffset = 5;
        public const float InputGap = 0.2f;
    }
}
