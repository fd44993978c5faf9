/*
 * Opens the testwire partner's pages for the en-us market through the shared app container and
 * checks their panels, the ads placed among stories, the section list and the partner theme.
 * PartnerPage resolves the page and requires it to settle Ready. Panels are realized and settled
 * one at a time before their items are read. An unknown partner id is expected to settle Ready
 * with no panels and an empty theme rather than fail.
 */
using System;
using System.Linq;
using Microsoft.Phone.Shell;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls;
using Xunit;

namespace PhoneTests
{
    /// <summary>Partner pages: the partner list, the partner's sections with their cluster ads, and its theme.</summary>
    public class PartnerTests
    {
        static PartnerPanoPage PartnerPage()
        {
            var page = (PartnerPanoPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string>("Partner", "testwire", "en-us");
            Assert.Equal(PageState.Ready, CommonApp.Settled(page));
            return page;
        }

        [Fact]
        public void PartnerPageShowsThreeSectionsThenMoreSections()
        {
            PartnerPanoPage page = PartnerPage();

            Assert.Equal("Test Wire", page.Title);
            // Three section panels come first, and the fourth, titled more sections, lists the
            // sections left over.
            Assert.Equal(new[] { "Top", "World", "Sports", "more sections" }, page.Panels.Cast<PanelBase>().Select(panel => panel.Title));
            var world = (EntityListPanel)page.Panels[1];
            world.Realize();
            CommonApp.Settled(world);
            // The partner's home ad (position 2) closes the second panel.
            Assert.Equal(new[] { "World story 1", "World story 2", "World story 3", null }, world.Items.Select(item => item.Headline));
            Ad ad = (Ad)world.Items[3].Data;
            // Data is cast to Ad to read the unit id and the 432 by 72 size in a single tuple
            // comparison.
            Assert.Equal(("home-unit", 432, 72), (ad.AdUnitId, ad.Width, ad.Height));
            var sections = (SectionsListPanel)page.Panels[3];
            sections.Realize();
            CommonApp.Settled(sections);
            Assert.Equal(new[] { "Money", "Science" }, sections.Items.Select(section => section.Name));
        }

        [Fact]
        public void ARefreshedPartnerPageOffersAddAndPinAgain()
        {
            PartnerPanoPage page = PartnerPage();
            // Both commands are checked before the reload so the test shows the reload restores
            // them rather than merely leaving them untouched.
            Assert.True(page.AddCommand.CanExecute(null) && page.PinCommand.CanExecute(null));

            // The refresh menu item reloads the page, which passes through Loading.
            page.PageReload();
            CommonApp.Settled(page);
            // Settling only covers the page state, so the test polls for up to ten seconds until
            // both commands can run again, then asserts.
            CommonApp.WaitFor(() => page.AddCommand.CanExecute(null) && page.PinCommand.CanExecute(null));
            Assert.True(page.AddCommand.CanExecute(null) && page.PinCommand.CanExecute(null));
        }

        [Fact]
        public void PartnerSectionPageShowsEveryCategoryWithItsAd()
        {
            // PartnerMultiNews takes the partner, a section id, a panel index and the market.
            var page = (PartnerPanoPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string, int, string>("PartnerMultiNews", "testwire", "sports", 3, "en-us");
            Assert.Equal(PageState.Ready, CommonApp.Settled(page));

            // Without sections, the first three panels are dropped and the one asked for is selected.
            Assert.Equal(new[] { "Money", "Science" }, page.Panels.Cast<PanelBase>().Select(panel => panel.Title));
            // Index 0 is passed with the world section, yet the selected index becomes 1. The
            // section id picks the selected panel, not the number.
            page = (PartnerPanoPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string, int, string>("PartnerMultiNews", "testwire", "world", 0, "en-us");
            CommonApp.Settled(page);
            Assert.Equal(1, page.SelectedPanelIndex);
            var world = (EntityListPanel)page.Panels[1];
            world.Realize();
            CommonApp.Settled(world);
            // A category's ad goes at its position among the stories.
            Assert.Equal(new[] { "World story 1", null, "World story 2", "World story 3" }, world.Items.Select(item => item.Headline));
            Assert.Equal("world-unit", ((Ad)world.Items[1].Data).AdUnitId);
        }

        [Fact]
        public void PartnerThemeMapsTheStyleSheetsColours()
        {
            PartnerPanoPage page = PartnerPage();
            // The theme arrives apart from the page state, so the test waits until PartnerTheme is
            // set. If the wait ran out, the next line would fail on a null theme.
            CommonApp.WaitFor(() => page.PartnerTheme != null);

            Assert.Equal(TestPhone.Url("/images/wide.jpg"), page.PartnerTheme.Banner);
            Assert.Equal("#102030", page.PartnerTheme.Theme["BackgroundColor"]);
            Assert.Equal("#F0F0F0", page.PartnerTheme.Theme["ForegroundColor"]);
            Assert.Equal("#FFCC00", page.PartnerTheme.Theme["HeaderForegroundColor"]);
            Assert.Equal("#C00000", page.PartnerTheme.Theme["AccentColor"]);
            // A count of four shows that only these four colour keys are mapped into Theme.
            Assert.Equal(4, page.PartnerTheme.Theme.Count);
        }

        [Fact]
        public void UnknownPartnerGivesAnEmptyPage()
        {
            var page = (PartnerPanoPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string>("Partner", "nobody", "en-us");

            Assert.Equal(PageState.Ready, CommonApp.Settled(page));
            Assert.Empty(page.Panels);
            // Even for an unknown partner PartnerTheme becomes non-null, so the test can expect an
            // empty Theme instead of a null one.
            CommonApp.WaitFor(() => page.PartnerTheme != null);
            Assert.Empty(page.PartnerTheme.Theme);
        }
    }
}
