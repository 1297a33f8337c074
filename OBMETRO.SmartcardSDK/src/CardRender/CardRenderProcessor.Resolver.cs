using System;
using OBMETRO.CardRender.Interfaces;
using OBMETRO.SmartcardSDK.Public;

namespace OBMETRO.SmartcardSDK.CardRender
{
    internal partial class CardRenderProcessor
    {
        /// <summary>
        /// Resolves a render image id to the render resource cached in local storage; null when none is cached.
        /// </summary>
        private ICardRenderImage ImageResolver(Guid id)
        {
            return _localStorage.GetRenderResource(id);
        }
    }

    /// <summary>
    /// Steps of a job whose errors are reported through the task events.
    /// </summary>
    internal enum PrimitiveTask
    {
        GetCardRenderData
    }

    internal static class TaskEventsExtensions
    {
        /// <summary>
        /// Reports an error of the given task through the caller's task events; does nothing without them.
        /// </summary>
        public static void Error(this SmartcardClient.TaskEvents taskEvents, PrimitiveTask task, string message)
        {
            SmartcardClient.FeedbackMessage(taskEvents, task + ": " + message);
        }
    }
}
