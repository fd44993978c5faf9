/*
 * Holds an entry with entity, title, icon, target path and identifier for IIdentifierModel use.
 * The three-argument constructor derives a default target from the entity name, and the copy
 * constructor copies all five properties.
 */
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class ATMData : IIdentifierModel
    {
        public string Entity { get; set; }
        public string EntityTitle { get; set; }
        public string Icon{get;set;}
        public string  Target{get;set;}

        public string Identifier { get; set; }

        public ATMData()
        {
        }

        public ATMData(string Entity, string Icon, string Target)
        {
            this.Entity = Entity;
            this.Icon = Icon;
            if (string.IsNullOrEmpty(Target))
            {
                // Example: Entity "Quotes" with a null or empty Target gives "/Quotes.xaml".
                this.Target = "/" + Entity + ".xaml";
            }
            else
            {
                this.Target = Target;
            }
           
        }

        /// <summary>
        /// data must be non-null; the copy is shallow but all members are strings.
        /// </summary>
        public ATMData(ATMData data)
        {
            this.Entity = data.Entity;
            this.EntityTitle = data.EntityTitle;
            this.Icon = data.Icon;
            this.Identifier = data.Identifier;
            this.Target = data.Target;
        }


       


    }
}
