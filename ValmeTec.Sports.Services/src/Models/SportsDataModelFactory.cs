/*
 * Turns a service response into the view model for the query's UI scenario and stores that model
 * back on the response. Create wraps the response in a one-element array because most model
 * constructors take an array, while the page models take the single response. Scenarios with no
 * model here yield null, and that null is also written back.
 */
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Models.Common;
using System.Windows;
using Platform;


namespace ValmeTec.Sports.Services.Models
{
    internal class SportsDataModelFactory
    {
        /// <summary>
        /// Returns the view model built for the query's scenario, or null when there is no
        /// response. As a side effect the result is written back into the response's DataObject,
        /// except for scenario None, whose result is the response itself.
        /// </summary>
        public static object Create(IUiQuery uiQuery, ResponseData dataResponse)
        {
            // Wrapping happens before the null check, so element zero is the same reference as
            // dataResponse throughout.
            ResponseData[] dataResponseArray = new ResponseData[] { dataResponse };

            if (dataResponseArray[0] == null)
            {
                return (null);
            }

            object sportsDataModel = null;

            switch (uiQuery.UiScenario)
            {
                case UiScenarioEnum.ListCluster:
                    sportsDataModel = new ListControlDataModel(uiQuery, dataResponseArray);
                    break;
                case UiScenarioEnum.MixedListCluster:
                    sportsDataModel = new MixedListControlDataModel(uiQuery, dataResponseArray);
                    break;
                case UiScenarioEnum.MyTeams:
                    // The cast throws InvalidCastException if a MyTeams query is not a
                    // MyTeamsQuery; the same holds for the grammar-flavors case below.
                    sportsDataModel = new MyTeamsDataModel((MyTeamsQuery)uiQuery, dataResponseArray);
                    break;
                case UiScenarioEnum.AppConfig:
                    sportsDataModel = new AllSportsPageDataModel(uiQuery, dataResponseArray[0]);
                    break;
                case UiScenarioEnum.LeagueSchedule:
                    sportsDataModel = new LeagueScheduleDataModel(uiQuery, dataResponseArray);
                    break;
                case UiScenarioEnum.AppSearch:
                    // AppSearch builds no model: it reuses the response's existing DataObject, or
                    // null when the response failed, in which case the write-back below clears
                    // DataObject.
                    sportsDataModel = dataResponseArray[0] != null && !dataResponseArray[0].ResponseFailed? dataResponseArray[0].DataObject: null;
                    break;
                case UiScenarioEnum.LeagueEntitiesGrammarFlavors:
                    sportsDataModel = new LeagueEntitiesGrammarFlavorsDataModel((LeagueEntitiesGrammarFlavorsQuery)uiQuery, dataResponseArray);
                    break;
                case UiScenarioEnum.EntityPageData:
                    sportsDataModel = new EntityPageDataModel(uiQuery, dataResponseArray[0]);
                    break;
                case UiScenarioEnum.ScoreboardPageData:
                    sportsDataModel = new ScoreboardPageDataModel(uiQuery, dataResponseArray[0]);
					break;
				case UiScenarioEnum.TeamNews:
		        case UiScenarioEnum.LeagueNews:
		        case UiScenarioEnum.CategoryNews:
					sportsDataModel = new ValmeTec.Phone.SportsServices.Models.Common.NewsPageDataModel(uiQuery, dataResponseArray[0]);
					break;
				// None returns the response unchanged; the reference check below then skips the
				// write-back, so the response is never made its own DataObject.
				case UiScenarioEnum.None:
                    sportsDataModel = dataResponse;
                    break;
                default:
                    {
                        sportsDataModel = null;
                        break;
                    }
            }

            // Compares references, not values, so the None case is skipped; every other outcome,
            // null included, replaces DataObject.
            if (!ReferenceEquals(sportsDataModel, dataResponse))
            {
                dataResponseArray[0].DataObject = sportsDataModel;
            }

            return (sportsDataModel);
        }
    }
}
