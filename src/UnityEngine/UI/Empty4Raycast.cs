/*
 * Draws nothing because its mesh is cleared, yet as a Graphic it can still receive raycasts.
 */
namespace UnityEngine.UI
{
    public class Empty4Raycast : MaskableGraphic {
        protected Empty4Raycast() {
            useLegacyMeshGeneration = false;
        }

        protected override void OnPopulateMesh(VertexHelper toFill) {
            toFill.Clear();
        }
    }
}
