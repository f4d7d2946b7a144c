/*
 * Scoring constants per marker type. Jump, high jump, shrink and expand each give 100 for a
 * perfect hit and 50 for an almost hit, and all share a 0.75 margin. Shrink and expand also define
 * 50 points per second.
 */
namespace PastRoller
{

    class MarkerConfig 
    {
        public const int JumpPerfectPoints = 100;
        public const int JumpAlmostPoints = 50;
        public const float JumpMargin = 0.75f;

        public const int HightJumpPerfectPoints = 100;
        public const int HightJumpAlmostPoints = 50;
        public const float HightJumpMargin = 0.75f;

        public const int ShrinkPerfectPoints = 100;
        public const int ShrinkAlmostPoints = 50;
        public const float ShrinkMargin = 0.75f;
        public const int ShrinkPointsPerSecond = 50;

        public const int ExpandPerfectPoints = 100;
        public const int ExpandAlmostPoints = 50;
        public const float ExpandMargin = 0.75f;
        public const int ExpandPointsPerSecond = 50;
    }
}
