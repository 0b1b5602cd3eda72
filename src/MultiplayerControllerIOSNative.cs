/// <summary>
/// Overrides nothing, so all iOS behaviour comes from MultiplayerController.
/// </summary>
public class MultiplayerControllerIOSNative : MultiplayerController {

}
