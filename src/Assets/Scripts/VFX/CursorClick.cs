/*
 * Shows the click cursor texture while the left mouse button is held and the normal texture after
 * release, both with the hotspot at the texture's top-left corner.
 */
using UnityEngine;

public class CursorClick : MonoBehaviour {
  public Texture2D normalTexture;
  public Texture2D clickTexture;

  void Update() {
    if (Input.GetKeyDown(KeyCode.Mouse0)) {
      Cursor.SetCursor(clickTexture, Vector2.zero, CursorMode.Auto);
    }

    if (Input.GetKeyUp(KeyCode.Mouse0)) {
      Cursor.SetCursor(normalTexture, Vector2.zero, CursorMode.Auto);
    }
  }
}
