using System;
using System.Runtime.Serialization;


namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// AppTileChartData that will be stored in the Cache.
    /// </summary>
    [DataContract]
    public class AppTileChartData
    {
        /// <summary>
        ///  Constructs new AppTileChartData for the ChartData
        /// </summary>
        public AppTileChartData(string indexName, ChartData data, ChartGenerationStatus chartStatus)
            : this(Guid.NewGuid(), indexName, data, chartStatus, DateTime.UtcNow)
        {

        }

        /// <summary>
        ///  Constructs new AppTileChartData for the ChartData.
        /// </summary>
        public AppTileChartData(Guid id, string indexName, ChartData data, ChartGenerationStatus chartStatus, DateTime creationTime)
        {
            // Change and ChangePct start as null. They stay null when there is no series or no
            // yesterday close price. LastPrice also stays null and LastDataPoint keeps its default
            // then.
            Id = id;
            IndexName = indexName;
            ChartState = chartStatus;
            ChartDataUsed = data;
            LastCreation = creationTime;
            Change = null;
            ChangePct = null;

            // Price, time and open-state values are filled only when at least one data point
            // exists. An empty or missing series leaves IsOpen false.
            if (data != null && data.Series != null && data.Series.Count > 0)
            {
                // The first point's T is taken as minutes counted from 1 January 2000.
                DateTime baseTime = new DateTime(2000, 1, 1);
                DateTime firstDataPoint = baseTime.AddMinutes(data.Series[0].T);
                // The last point's T is added to the first point's time, not to the base date.
                // Example: first T=60 and last T=30 give 01:00, then LastDataPoint 01:30.
                LastDataPoint = firstDataPoint.AddMinutes(data.Series[data.Series.Count - 1].T);
                LastPrice = data.Series[data.Series.Count - 1].P;

                // Use the ClosePriceValue from the ChartResponse to calculate the change and the changePercent
                if (data.YesterdayClosePrice != null)
                {
                    Change = LastPrice - data.YesterdayClosePrice.Value;
                    // Example: close 200 and last price 210 give Change 10 and ChangePct 5.
                    ChangePct = 100 * Change.Value / data.YesterdayClosePrice.Value;
                }

                if (data.EndTime != null)
                {
                    // The market counts as open only if the series spans past its first point and
                    // EndTime lies after the last point. A missing EndTime leaves IsOpen false.
                    IsOpen = LastDataPoint > firstDataPoint && data.EndTime > LastDataPoint;
                }
            }
        }

        /// <summary>
        /// The id of this AppTile object.
        /// </summary>
        [DataMember]
        public Guid Id { get; private set; }

        /// <summary>
        /// Name of the index for which the app tile is created.
        /// </summary>
        [DataMember]
        public string IndexName { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [chart state].
        /// </summary>
        /// <value>
        /// <c>true</c> if [chart state]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public ChartGenerationStatus ChartState { get; set; }

        /// <summary>
        /// Chart data which was used to create the cached app tile.
        /// </summary>
        [DataMember]
        public ChartData ChartDataUsed { get; private set; }

        /// <summary>
        ///  Last updated price for the index.
        /// </summary>
        [DataMember]
        public double? LastPrice { get; private set; }

        /// <summary>
        /// Last Data point updation time
        /// </summary>
        [DataMember]
        public DateTime LastDataPoint { get; private set; }

        /// <summary>
        ///  Cached creation time.
        /// </summary>
        [DataMember]
        public DateTime LastCreation { get; private set; }

        /// <summary>
        /// Change in the price from the base value.
        /// </summary>
        [DataMember]
        public double? Change { get; private set; }

        /// <summary>
        /// Change in the LastPrice from previous dayclose price
        ///  calculated as (LastPrice/PreviousDayClosePrice - 1) * 100.
        /// </summary>
        [DataMember]
        public double? ChangePct
        {
            get;
            private set;
        }

        /// <summary>
        /// Flag to indicate the market is open when user views the app tile 
        /// </summary>
        [DataMember]
        public bool IsOpen { get; private set; }

    }
}
