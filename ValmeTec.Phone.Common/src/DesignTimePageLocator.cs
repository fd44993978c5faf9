/*
 * Supplies view models for page previews. Each static getter resolves a named IPageViewModel from
 * the application container with fixed sample arguments, except EntityList, which builds a panel
 * from the container's EntityModel items provider.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using ValmeTec.Phone.Common.Models;

namespace ValmeTec.Phone.Common
{
    public sealed class DesignTimePageLocator
    {
        public static Common.ViewModels.IPageViewModel Article
        {
            get
            {
                // Resolved on every access and never cached; "123" is a fixed sample argument.
                return ApplicationService.Container.ResolveNamed<Common.ViewModels.IPageViewModel, string, string>("Article", "123", null);
            }
        }

        public static Common.ViewModels.IPageViewModel SlideShow
        {
            get
            {
                return ApplicationService.Container.ResolveNamed<Common.ViewModels.IPageViewModel, string , string , string >("SlideShow", "123", null, null);
            }
        }

        public static Common.ViewModels.IPageViewModel NewsList
        {
            get
            {
                // Arguments follow the generic order: two strings, a NewsType (Bedrock here), then
                // a string passed as null.
                return ApplicationService.Container.ResolveNamed<Common.ViewModels.IPageViewModel, string, string, Utils.NewsType, string>("News", "World", "rt_World", Utils.NewsType.Bedrock, null);
            }
        }

        public static Common.ViewModels.IPageViewModel MultiNewsList
        {
            get
            {
                return ApplicationService.Container.ResolveNamed<Common.ViewModels.IPageViewModel, string, string>("MultiNews", "World", null);
            }
        }

        public static Common.ViewModels.IPageViewModel Partner
        {
            get
            {
                return ApplicationService.Container.ResolveNamed<Common.ViewModels.IPageViewModel, string>("Partner", "newssource_more_reuters_com");
            }
        }

        public static ViewModels.EntityListPanel EntityList
        {
            get
            {
                // Built through EntityListPanelFactory rather than a named resolve, passing "Top
                // Stories" as its last argument.
                return Common.ViewModels.EntityListPanelFactory.CreateEntityListPanel(ApplicationService.Container, ApplicationService.Container.Resolve<ValmeTec.Phone.Common.Providers.IItemsProvider<EntityModel>>(), "Top Stories");
            }
        }
    }
}
