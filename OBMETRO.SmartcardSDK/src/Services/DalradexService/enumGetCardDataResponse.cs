/*
 * Three outcomes of a card data request: success, rejection, retry later.
 */
namespace OBMETRO.SmartcardSDK.Services.DalradexService
{
    public enum enumGetCardDataResponse
    {
        SUCCESS,
        REJECTED,
        RETRY_LATER
    }
}
