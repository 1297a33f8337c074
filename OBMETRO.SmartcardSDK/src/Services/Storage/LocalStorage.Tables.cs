/*
 * Holds the names of the local storage collections as constants, so every part of the partial
 * LocalStorage class refers to a collection by the same name.
 */
namespace OBMETRO.SmartcardSDK.Services.Storage
{
    //names of the local storage collections
    internal partial class LocalStorage
    {
        private const string TB_CONFIG = "config";
        private const string TB_DOWNLOADEDSCHEMES = "downloadedschemes";
        private const string TB_DOWNLOADEDINTEGRATION = "downloadedintegration";
        private const string TB_SCHEMERENDERDATA = "schemerenderdata";
        private const string TB_RENDERRESOURCES = "renderresources";
    }
}
