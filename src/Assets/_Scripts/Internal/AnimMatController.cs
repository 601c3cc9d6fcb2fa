using UnityEngine;

class AnimMatController : MonoBehaviour {
    
    private void ReplaceWithAnimEnd() {     //gets triggered by AnimMaterial with Set_float = 0 at the end of the anim-window
        // Enumerating a Transform includes inactive children, so hidden siblings tagged
        // triggerAnimEnd are switched on before this object hides itself.
        foreach (Transform child in transform.parent) {
            switch (child.tag) {
                case "triggerAnimEnd":
                    child.gameObject.SetActive(true);
                    break;
            }
        }
        gameObject.SetActive(false);
    }
}
