

/*
 * A Stage with no content: it reports ready at once, disables mouse rotation, and ignores
 * text-scale changes and rendering.
 */
namespace Zennorio.View
{
    class EmptyStage : Stage
    {
        public EmptyStage()
        {
            this.MouseRotationEnabled = false;
        }

        public override bool IsReady()
        {
            return true;
        }

        protected override void OnCustomTextScaleFactorChanged()
        {
        }

        protected override void RenderActualContent()
        {
        }
    }
}
