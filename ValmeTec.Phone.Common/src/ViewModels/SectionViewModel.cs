/*
 * Turns a SectionModel into a view model that shows the section name and navigates to the partner
 * multi-news page for that section. A container extension method creates instances by resolving
 * through the container.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using Microsoft.Practices.Mobile.ContainerModel;

namespace ValmeTec.Phone.Common.ViewModels
{
    public static class SectionViewModelFactory
    {
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only reached from code where container has been instantiated")]
        public static SectionViewModel CreateSectionViewModel(this Container container, SectionModel item)
        {
            // The item is supplied as the SectionModel argument of the constructor.
            return container.Resolve<SectionViewModel, SectionModel>(item);
        }
    }

    public sealed class SectionViewModel : ViewModelBase
    {
        private string name;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Assigns and notifies only when the value changes; a null current name always
                // takes the new value.
                if (name == null || !name.Equals(value))
                {
                    name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not overridable")]
        public RelayCommand Navigate { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not overridable")]
        public SectionViewModel(SectionModel section, INavigationService navigation)
        {
            this.Name = section.Name;
            // Name is copied once, but the lambda reads section when it runs. The page URL is
            // filled with ParentId, Id, SplitIndex and Region using the invariant culture, so it
            // formats the same on any device culture.
            this.Navigate = new RelayCommand(s => navigation.Navigate(string.Format(System.Globalization.CultureInfo.InvariantCulture, UrlUtils.PartnerMultiNewsPageUrl, section.ParentId, section.Id, section.SplitIndex, section.Region), "Navigation"));
        }


    }
}
