/*
 * Input validation outcomes, with None as the first (default) value, followed by incomplete input,
 * invalid numbers, and per-field limit or value failures.
 */
namespace IxdeNor.ViewModels.CALVALIX
{
    public enum ValidationResult
    {
        None,
        NotCompleted,
        EnteredInvalidNumber,
        SurfaceMaxValue,
        HeightMaxValue,
        LengthOutSideWallMaxValue,
        WallThicknessValue,
        WallLambdaValue,
        VBKThickness,
        VBKLambda,
        VBGThicknes,
        VBGLambda,
        RoofThickness,
        RoofLambda,
        WindowFrameUf,
        WindowsGlassUG,
        Temperature
    }
}
