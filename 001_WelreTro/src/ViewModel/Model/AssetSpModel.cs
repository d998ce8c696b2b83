/*
 * Reads a six-key balance snapshot and leaves UnfrozenBalance, BeginBalance and FetchCash null,
 * while the inherited Update still needs all nine keys.
 */
using System.Collections.Generic;

namespace WelreTro.ViewModel.Model
{
    public class AssetSpModel : AssetModel
    {
        public AssetSpModel(Dictionary<string, string> dictionary)
        {
            CurrentBalance = dictionary["当前余额"];
            EnableBalance = dictionary["可用金额"];
            AssetBalance = dictionary["股票余额"];
            FrozenBalance = dictionary["冻结金额"];
            FetchBalance = dictionary["可取金额"];
            MarketValue = dictionary["市值"];
        }
    }
}
