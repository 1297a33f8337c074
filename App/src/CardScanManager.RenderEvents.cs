using OBMETRO.SmartcardSDK.Public;
using CalleTec.Services.Utils;

public sealed partial class CardScanManager
{
    private sealed partial class RenderEventHolder
    {
        /// <summary>
        /// Receives the SDK's progress while a card is rendered and writes it to the log.
        /// </summary>
        public void HandleRenderEvent(TaskProgress progress)
        {
            Logger.WriteLog(progress?.Status);
        }
    }
}
