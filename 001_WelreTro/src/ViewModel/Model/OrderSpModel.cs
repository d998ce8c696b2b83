/*
 * Fills the same order properties as OrderModel from a dictionary, but tolerates missing keys by
 * leaving the matching property as an empty string instead of throwing. It reads Name and
 * EntrustTime from keys different from those the base Update uses, and it translates EntrustProp
 * with its own code table.
 */
using System.Collections.Generic;

namespace WelreTro.ViewModel.Model
{
    public class OrderSpModel : OrderModel
    {
        /// <summary>
        /// Runs through the protected parameterless base constructor, so the base's strict Update
        /// never runs here.
        /// </summary>
        public OrderSpModel(Dictionary<string, string> dictionary)
        {
            Update(dictionary);
        }

        /// <summary>
        /// The base Update is not virtual, so this method hides it rather than overriding it. A
        /// call through an OrderModel-typed reference runs the base version with its strict
        /// lookups. A present key whose value is null still assigns null for the plain copies.
        /// </summary>
        public void Update(Dictionary<string, string> dictionary)
        {
            #region Symbol
            Symbol = dictionary.ContainsKey("anO1SSpLdGZpNNkLTb") ? dictionary["anO1SSpLdGZpNNkLTb"] : "";
            #endregion

            #region Name
            Name = dictionary.ContainsKey("XAIiAyvg9a3fY2wvPh") ? dictionary["XAIiAyvg9a3fY2wvPh"] : "";
            #endregion

            #region EntrustBs
            EntrustBs = dictionary.ContainsKey("vCVOtRMALCbWsAuoxh") ? ResolveEntrustBs(dictionary["vCVOtRMALCbWsAuoxh"]) : "";
            #endregion

            #region EntrustAmount
            EntrustAmount = dictionary.ContainsKey("EeXQQZfbWrq3Drv2dN") ? dictionary["EeXQQZfbWrq3Drv2dN"] : "";
            #endregion

            #region EntrustPrice
            EntrustPrice = dictionary.ContainsKey("aWDoe3S8A0oBi2gyVj") ? dictionary["aWDoe3S8A0oBi2gyVj"] : "";
            #endregion

            #region BusinessAmount
            BusinessAmount = dictionary.ContainsKey("KlD6TpeWx95Alx66yY") ? dictionary["KlD6TpeWx95Alx66yY"] : "";
            #endregion

            #region BusinessPrice
            BusinessPrice = dictionary.ContainsKey("rOgstWCviLVrYuCNnN") ? dictionary["rOgstWCviLVrYuCNnN"] : "";
            #endregion

            #region EntrustStatus
            EntrustStatus = dictionary.ContainsKey("4Drdx4XCD3aCSm2CCn") ? ResolveEntrustStatus(dictionary["4Drdx4XCD3aCSm2CCn"]) : "";
            #endregion

            #region EntrustProp
            EntrustProp = dictionary.ContainsKey("7y0kbOy5eJYBramTTc") ? ResolveEntrustPropSp(dictionary["7y0kbOy5eJYBramTTc"]) : "";
            #endregion

            #region EntrustTime
            EntrustTime = dictionary.ContainsKey("wtB69wnmAOGHOxMFVi") ? dictionary["wtB69wnmAOGHOxMFVi"] : "";
            #endregion

            #region EntrustNo
            EntrustNo = dictionary.ContainsKey("cGJfy4z4y6AbZ7K9jO") ? dictionary["cGJfy4z4y6AbZ7K9jO"] : "";
            #endregion
        }

        /// <summary>
        /// "0" uses the same resource key as ResolveEntrustProp, "B" uses the key the base maps
        /// from "N", and "S" uses the key the base maps from "Y". Anything else returns an empty
        /// string.
        /// </summary>
        public static string ResolveEntrustPropSp(string prop)
        {
            switch (prop)
            {
                case "0":
                    return Tornenor.Base.Core.CoreResource.GetString("KL2fUPsCeHDRKxsoxB");
                case "B":
                    return Tornenor.Base.Core.CoreResource.GetString("pCdJK56q78ddsHnDY8");
                case "S":
                    return Tornenor.Base.Core.CoreResource.GetString("sFVCbWJEHrN07LUhZy");
                default:
                    return "";
            }
        }
    }
}
