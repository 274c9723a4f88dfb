/*
 * Builds the form's ribbon on top of the one the spreadsheet control supplies: it adjusts links on
 * the control's first page, then builds one extra page of simulation commands and inserts it as
 * the second page. Each command is a DevExpress bar item made through m_Ribbon.Items. It gets a
 * fresh id from the ribbon's bar manager, an index into the small or large image collection, and
 * usually a click handler defined elsewhere in FormMain. Related items are then bundled into split
 * buttons, sub-menus or popup menus and linked into page groups. Program.m_bForTam switches the
 * application button, the first two file links, which help group is built and whether group1 is
 * shown. The finished ribbon is added to the form's controls only after every page is assembled.
 */
using System;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using ModelRisk_StandAlone;
using CyvaTra.Properties;

namespace CyvaTra
{
    public partial class FormMain : DevExpress.XtraBars.Ribbon.RibbonForm
    {

        /// <summary>
        /// Each call creates a new ribbon and adds it to the form. It assigns the fields m_Ribbon,
        /// m_pageModelRisk, m_itemRandomize, m_comboRepositorySamples and m_itemComboSamples, and
        /// m_itemEditSearch when m_bForTam is false. Nothing here removes an earlier ribbon, so a
        /// second call would leave two ribbon controls on the form.
        /// </summary>
        private void CreateRibbon()
        {
            // The spreadsheet control returns a ribbon already filled with its own command pages.
            // Every later Items, Manager and Pages call works on this object, so it must be
            // assigned before anything else runs.
            m_Ribbon = spreadsheetControl1.CreateRibbon();
            // In m_bForTam mode the application button is forced on and the toolbar customize item
            // is hidden; otherwise both keep the ribbon's defaults.
            if (Program.m_bForTam)
            {
                m_Ribbon.ShowApplicationButton = DefaultBoolean.True;
                m_Ribbon.ShowToolbarCustomizeItem = false;
            }
            // ImageIndex values below index Images, and LargeImageIndex values index LargeImages,
            // so one number can mean two icons. For example, ImageIndex 6 on m_itemRandomize and
            // LargeImageIndex 6 on itemStartSimulation come from different collections. Inserting
            // or reordering icons in either collection shifts every later index that uses it.
            m_Ribbon.LargeImages = dpiAwareImageCollectionLarge;
            m_Ribbon.Images = dpiAwareImageCollectionSmall;

            // The links of the first group on the spreadsheet's first page are fetched by
            // position. The code assumes that group has at least two links; with fewer, the
            // indexer below fails.
            BarItemLinkReadOnlyCollection linksFile = m_Ribbon.Pages[0].Groups[0].ItemLinks;
            // The += adds itemOpen_Click to the item behind link 1 without removing any handler
            // the item already has.
            linksFile[1].Item.ItemClick += itemOpen_Click;
            // Both links are hidden in m_bForTam mode, but the extra handler on link 1 stays
            // attached, so it runs again if the link is shown later.
            linksFile[0].Visible = !Program.m_bForTam;
            linksFile[1].Visible = !Program.m_bForTam;

            // Create a new page and group.

            m_pageModelRisk = new RibbonPage(Localization.SimulationModel);
            // The group is filled first and only added to m_pageModelRisk once all five of its
            // top-level items exist.
            RibbonPageGroup groupSimulationModel = new RibbonPageGroup
                (Localization.CommonModels);

            // Create a new commands and link it with the group.

            // distributions
            DevExpress.XtraBars.BarButtonItem itemSelDistr1 = m_Ribbon.Items.CreateButton(Localization.SelectDistribution);
            // The six distribution entries use consecutive small icons 26 through 31. Each entry
            // has its own handler except the first, whose handler is shared with the split button
            // below.
            itemSelDistr1.ImageIndex = 26;
            // Every item, including nested menu entries, draws its own id from m_Ribbon.Manager,
            // so no two items built here share an id. The same call repeats for each item that
            // follows.
            itemSelDistr1.Id = m_Ribbon.Manager.GetNewItemId();
            itemSelDistr1.ItemClick += itemSelDistr_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemSplicingDistrB1 = m_Ribbon.Items.CreateButton(Localization.SplicingDistributions);
            itemSplicingDistrB1.ImageIndex = 27;
            itemSplicingDistrB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemSplicingDistrB1.ItemClick += itemSplicing_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemCombinedDistrB1 = m_Ribbon.Items.CreateButton(Localization.Combined);
            itemCombinedDistrB1.ImageIndex = 28;
            itemCombinedDistrB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemCombinedDistrB1.ItemClick += itemCombined_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemRiskEventDistrB1 = m_Ribbon.Items.CreateButton(Localization.RiskEvent);
            itemRiskEventDistrB1.ImageIndex = 29;
            itemRiskEventDistrB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemRiskEventDistrB1.ItemClick += itemRiskEvent_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemDeductDistrB1 = m_Ribbon.Items.CreateButton(Localization.Deduct);
            itemDeductDistrB1.ImageIndex = 30;
            itemDeductDistrB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemDeductDistrB1.ItemClick += itemDeduct_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemOgiveDistrB1 = m_Ribbon.Items.CreateButton(Localization.Ogive);
            itemOgiveDistrB1.ImageIndex = 31;
            itemOgiveDistrB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemOgiveDistrB1.ItemClick += itemOgive_ItemClick;

            // assemble the RibbonPageGroup
            DevExpress.XtraBars.BarButtonItem itemDistributions = m_Ribbon.Items.CreateSplitButton(Localization.SelectDistribution,
                m_Ribbon.Items.CreatePopupMenu(new BarItem[] { itemSelDistr1, itemSplicingDistrB1, itemCombinedDistrB1, itemRiskEventDistrB1, itemDeductDistrB1, itemOgiveDistrB1 }));
            // A split button has two parts. Its main part uses itemSelDistr_ItemClick, the same
            // handler as the first popup entry, so clicking the button face and choosing the first
            // entry do the same thing. LargeImageIndex 0 comes from LargeImages, while the popup
            // entries draw from Images.
            itemDistributions.LargeImageIndex = 0;
            itemDistributions.Id = m_Ribbon.Manager.GetNewItemId();
            itemDistributions.ItemClick += itemSelDistr_ItemClick;

            //// copulas
            DevExpress.XtraBars.BarButtonItem itemCopulaMultiB1 = m_Ribbon.Items.CreateButton(Localization.MultivariateCopula);
            itemCopulaMultiB1.ImageIndex = 32;
            itemCopulaMultiB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemCopulaMultiB1.ItemClick += itemCopulaMultivariate_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemCopulaBiB1 = m_Ribbon.Items.CreateButton(Localization.BivariateCopula);
            itemCopulaBiB1.ImageIndex = 33;
            itemCopulaBiB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemCopulaBiB1.ItemClick += itemCopulaBivariate_ItemClick;

            // The popup menu is built separately here only so it can be passed to the split button
            // on the next line; it holds the multivariate and bivariate copula entries in that
            // order.
            PopupMenu popupMenu1 = m_Ribbon.Items.CreatePopupMenu(new BarItem[] { itemCopulaMultiB1, itemCopulaBiB1 });
            DevExpress.XtraBars.BarButtonItem itemCorrelation = m_Ribbon.Items.CreateSplitButton(Localization.Correlation, popupMenu1);
            itemCorrelation.Hint = Localization.Correlation;
            itemCorrelation.LargeImageIndex = 1;
            itemCorrelation.Id = m_Ribbon.Manager.GetNewItemId();
            // The correlation face gets itemCorrelation_Click, a handler distinct from both copula
            // entries, so clicking the face does not run either entry's handler.
            itemCorrelation.ItemClick += itemCorrelation_Click;

            //// aggregates
            DevExpress.XtraBars.BarButtonItem itemAggregatePanjer = m_Ribbon.Items.CreateButton(Localization.AggregatePanjer);
            // All nine aggregate entries share small icon 34, so they are told apart only by their
            // captions.
            itemAggregatePanjer.ImageIndex = 34;
            itemAggregatePanjer.Id = m_Ribbon.Manager.GetNewItemId();
            itemAggregatePanjer.ItemClick += itemPanjer_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemAggregateFFTB1 = m_Ribbon.Items.CreateButton(Localization.AggregateFastFourierTransform);
            itemAggregateFFTB1.ImageIndex = 34;
            itemAggregateFFTB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemAggregateFFTB1.ItemClick += itemFFT_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemAggregateMultiFFTB1 = m_Ribbon.Items.CreateButton(Localization.AggregateMultiFFT);
            itemAggregateMultiFFTB1.ImageIndex = 34;
            itemAggregateMultiFFTB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemAggregateMultiFFTB1.ItemClick += itemMultiFFT_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemAggregateMCB1 = m_Ribbon.Items.CreateButton(Localization.AggregateMonteCarlo);
            itemAggregateMCB1.ImageIndex = 34;
            itemAggregateMCB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemAggregateMCB1.ItemClick += itemMC_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemAggregateMultiMCB1 = m_Ribbon.Items.CreateButton(Localization.AggregateMultiMC);
            itemAggregateMultiMCB1.ImageIndex = 34;
            itemAggregateMultiMCB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemAggregateMultiMCB1.ItemClick += itemMultiMC_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemAggregateDePril = m_Ribbon.Items.CreateButton(Localization.AggregateDePril);
            itemAggregateDePril.ImageIndex = 34;
            itemAggregateDePril.Id = m_Ribbon.Manager.GetNewItemId();
            itemAggregateDePril.ItemClick += itemDePril_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemAggregateDiscreteB1 = m_Ribbon.Items.CreateButton(Localization.AggregateDiscrete);
            itemAggregateDiscreteB1.ImageIndex = 34;
            itemAggregateDiscreteB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemAggregateDiscreteB1.ItemClick += itemAggDiscrete_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemSumProductB1 = m_Ribbon.Items.CreateButton(Localization.SumProduct);
            itemSumProductB1.ImageIndex = 34;
            itemSumProductB1.Id = m_Ribbon.Manager.GetNewItemId();
            itemSumProductB1.ItemClick += itemSumProduct_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemStopSum = m_Ribbon.Items.CreateButton(Localization.StopSum);
            itemStopSum.ImageIndex = 34;
            itemStopSum.Id = m_Ribbon.Manager.GetNewItemId();
            itemStopSum.ItemClick += itemStopSum_ItemClick;

            // CreateMenu makes a BarSubItem that only opens its entries. It gets no ItemClick
            // here, so every aggregate action comes from an entry. The array order is the order
            // the entries are listed in the menu.
            DevExpress.XtraBars.BarSubItem itemAggregate = m_Ribbon.Items.CreateMenu(Localization.Aggregate,
                new BarItem[] {itemAggregatePanjer, itemAggregateFFTB1, itemAggregateMultiFFTB1, itemAggregateMCB1,
                    itemAggregateMultiMCB1, itemAggregateDePril, itemAggregateDiscreteB1, itemSumProductB1, itemStopSum });
            // LargeImageIndex 2 follows 0 and 1 used by the distribution and correlation buttons.
            // The five top-level items of this group take large icons 0 to 4 in order.
            itemAggregate.LargeImageIndex = 2;
            itemAggregate.Id = m_Ribbon.Manager.GetNewItemId();

            //// time-series
            DevExpress.XtraBars.BarButtonItem itemTimeSeriesUni = m_Ribbon.Items.CreateButton(Localization.UnivariateTimeSeries);
            // Time-series entries use small icons 35 to 38, continuing the numbering after the
            // aggregates.
            itemTimeSeriesUni.ImageIndex = 35;
            itemTimeSeriesUni.Id = m_Ribbon.Manager.GetNewItemId();
            itemTimeSeriesUni.ItemClick += itemTS_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemTimeSeriesMulti = m_Ribbon.Items.CreateButton(Localization.MultiivariateTimeSeries);
            itemTimeSeriesMulti.ImageIndex = 36;
            itemTimeSeriesMulti.Id = m_Ribbon.Manager.GetNewItemId();
            itemTimeSeriesMulti.ItemClick += itemMultiTS_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemSMETimeSeries = m_Ribbon.Items.CreateButton(Localization.SMETimeSeries);
            itemSMETimeSeries.ImageIndex = 37;
            itemSMETimeSeries.Id = m_Ribbon.Manager.GetNewItemId();
            itemSMETimeSeries.ItemClick += itemSME_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemInterpolate = m_Ribbon.Items.CreateButton(Localization.Interpolate);
            itemInterpolate.ImageIndex = 38;
            itemInterpolate.Id = m_Ribbon.Manager.GetNewItemId();
            itemInterpolate.ItemClick += itemInterpolate_ItemClick;

            // Like the aggregate menu, this sub-menu has no handler of its own; only its four
            // entries act.
            DevExpress.XtraBars.BarSubItem itemTimeSeries = m_Ribbon.Items.CreateMenu(Localization.TimeSeries,
                new BarItem[] {itemTimeSeriesUni, itemTimeSeriesMulti, itemSMETimeSeries, itemInterpolate});
            itemTimeSeries.LargeImageIndex = 3;
            itemTimeSeries.Id = m_Ribbon.Manager.GetNewItemId();

            // === FIT
            DevExpress.XtraBars.BarButtonItem itemFitDistr = m_Ribbon.Items.CreateButton(Localization.DistributionFit);
            // Fit entries use small icons 39 to 44, one per entry.
            itemFitDistr.ImageIndex = 39;
            itemFitDistr.Id = m_Ribbon.Manager.GetNewItemId();
            itemFitDistr.ItemClick += itemFitDistr_ItemClick;
            
            DevExpress.XtraBars.BarButtonItem itemFitMultiCopula = m_Ribbon.Items.CreateButton(Localization.MiltivariateCopulaFit);
            itemFitMultiCopula.ImageIndex = 40;
            itemFitMultiCopula.Id = m_Ribbon.Manager.GetNewItemId();
            itemFitMultiCopula.ItemClick += itemFitMultiCopula_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemFitBivariateCopula = m_Ribbon.Items.CreateButton(Localization.BivariateCopulaFit);
            itemFitBivariateCopula.ImageIndex = 41;
            itemFitBivariateCopula.Id = m_Ribbon.Manager.GetNewItemId();
            itemFitBivariateCopula.ItemClick += itemFitBiCopula_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemFitEmpiricalCopula = m_Ribbon.Items.CreateButton(Localization.EmpiricalCopula);
            itemFitEmpiricalCopula.ImageIndex = 42;
            itemFitEmpiricalCopula.Id = m_Ribbon.Manager.GetNewItemId();
            itemFitEmpiricalCopula.ItemClick += itemFitEmpirical_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemFitUniTS = m_Ribbon.Items.CreateButton(Localization.UnivariateTimeSeriesFitModels);
            itemFitUniTS.ImageIndex = 43;
            itemFitUniTS.Id = m_Ribbon.Manager.GetNewItemId();
            itemFitUniTS.ItemClick += itemFitTS_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemFitMultiTS = m_Ribbon.Items.CreateButton(Localization.MultivariateTimeSeriesFitModels);
            itemFitMultiTS.ImageIndex = 44;
            itemFitMultiTS.Id = m_Ribbon.Manager.GetNewItemId();
            itemFitMultiTS.ItemClick += itemFitMultiTS_ItemClick;

            // The fit sub-menu lists distribution, copula and time-series fits in the order the
            // buttons were created.
            DevExpress.XtraBars.BarSubItem itemFit = m_Ribbon.Items.CreateMenu(Localization.FitMenu,
                new BarItem[] {itemFitDistr, itemFitMultiCopula, itemFitBivariateCopula, itemFitEmpiricalCopula, itemFitUniTS,
                               itemFitMultiTS });
            itemFit.LargeImageIndex = 4;
            itemFit.Id = m_Ribbon.Manager.GetNewItemId();

            // The array order sets the left-to-right order of the five items in the group.
            groupSimulationModel.ItemLinks.AddRange
                (new BarItem[] { itemDistributions, itemCorrelation, itemAggregate, itemTimeSeries, itemFit});

            m_pageModelRisk.Groups.Add(groupSimulationModel);

            // MODEL COMMANDS

            RibbonPageGroup groupView = new RibbonPageGroup
                (Localization.View);

            // Captions in this group come from LangUI.StoLC with a "Ribbon" second argument, not
            // from Localization. Their icons are loaded by file name through SetRibbonLargeImage
            // or SetRibbonImage instead of by a fixed index.
            DevExpress.XtraBars.BarButtonItem itemHighlight = m_Ribbon.Items.CreateButton(LangUI.StoLC("Highlight", "Ribbon"));
            SetRibbonLargeImage(itemHighlight, "ShowHighlights.ico");
            itemHighlight.Id = m_Ribbon.Manager.GetNewItemId();
            itemHighlight.ItemClick += this.itemHighlight_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemLoadModel = m_Ribbon.Items.CreateButton(LangUI.StoLC("Load Model", "Ribbon"));
            // AddDpiAwareMenuIcon receives three versions of the same embedded image, scaled to 32
            // and 48 and unscaled, and returns an index. Only a non-negative result is applied, so
            // when it returns a negative value the button keeps no image rather than getting an
            // invalid index. Unlike its neighbours, the index goes through
            // ImageOptions.ImageIndex.
            int iBigImage = AddDpiAwareMenuIcon(LoadEmbeddedImageScaled("Model64x64.png", 32), LoadEmbeddedImageScaled("Model64x64.png", 48), LoadEmbeddedImage("Model64x64.png"));
            if (iBigImage >= 0) itemLoadModel.ImageOptions.ImageIndex = iBigImage;
            itemLoadModel.Id = m_Ribbon.Manager.GetNewItemId();
            itemLoadModel.ItemClick += this.itemLoadModel_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemImpactAnalysis = m_Ribbon.Items.CreateButton(LangUI.StoLC("Impact Analysis", "Ribbon"));
            SetRibbonImage(itemImpactAnalysis, "impact_analysis_icon.ico");
            itemImpactAnalysis.Id = m_Ribbon.Manager.GetNewItemId();
            itemImpactAnalysis.ItemClick += this.itemImpactAnalysis_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemExtremeScenario = m_Ribbon.Items.CreateButton(LangUI.StoLC("Extreme Scenario Analysis", "Ribbon"));
            SetRibbonImage(itemExtremeScenario, "stress_analysis_icon.ico");
            itemExtremeScenario.Id = m_Ribbon.Manager.GetNewItemId();
            itemExtremeScenario.ItemClick += this.itemExtremeScenario_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemGoalSeek = m_Ribbon.Items.CreateButton(LangUI.StoLC("Goal Seek", "Ribbon"));
            SetRibbonImage(itemGoalSeek, "target_finder.ico");
            itemGoalSeek.Id = m_Ribbon.Manager.GetNewItemId();
            itemGoalSeek.ItemClick += this.itemGoalSeek_ItemClick;

            // The Model split button bundles load model, impact analysis, extreme scenario and
            // goal seek.
            DevExpress.XtraBars.BarButtonItem itemModel = m_Ribbon.Items.CreateSplitButton(Localization.Model,
                m_Ribbon.Items.CreatePopupMenu(new BarItem[] { itemLoadModel, itemImpactAnalysis, itemExtremeScenario, itemGoalSeek }));
            itemModel.LargeImageIndex = 16;
            itemModel.Id = m_Ribbon.Manager.GetNewItemId();
            // The face of the Model split button uses itemModel_ItemClick, which differs from all
            // four popup handlers, including the load model entry.
            itemModel.ItemClick += this.itemModel_ItemClick;

            // Highlight sits as a separate button to the left of the Model split button.
            groupView.ItemLinks.AddRange(new BarItem[] { itemHighlight, itemModel });

            m_pageModelRisk.Groups.Add(groupView);

            // SIMULATION COMMANDS

            // Create a new page and group.
            RibbonPageGroup groupSimulation = new RibbonPageGroup(Localization.CreateRibbon_SimulationGroup);

            // The four output/input entries use small icons 59 to 62.
            DevExpress.XtraBars.BarButtonItem itemAddOutput = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_MarkOutputInput);
            itemAddOutput.ImageIndex = 59;
            itemAddOutput.Id = m_Ribbon.Manager.GetNewItemId();
            itemAddOutput.ItemClick += itemAddOutput_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemDelOutput = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_RemoveOutputInput);
            itemDelOutput.ImageIndex = 60;
            itemDelOutput.Id = m_Ribbon.Manager.GetNewItemId();
            itemDelOutput.ItemClick += itemDelOutput_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemAddEmbeddedReports = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_AddSimulationEmbeddedExcelReports);
            itemAddEmbeddedReports.ImageIndex = 61;
            itemAddEmbeddedReports.Id = m_Ribbon.Manager.GetNewItemId();
            itemAddEmbeddedReports.ItemClick += itemAddEmbeddedReports_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemDelEmbeddedReports = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_RemoveSimulationEmbeddedExcelReports);
            itemDelEmbeddedReports.ImageIndex = 62;
            itemDelEmbeddedReports.Id = m_Ribbon.Manager.GetNewItemId();
            itemDelEmbeddedReports.ItemClick += itemDelEmbeddedReports_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemOutputInput = m_Ribbon.Items.CreateSplitButton(Localization.CreateRibbon_OutputInput,
                m_Ribbon.Items.CreatePopupMenu(new BarItem[] { itemAddOutput, itemDelOutput, itemAddEmbeddedReports, itemDelEmbeddedReports}));
            itemOutputInput.LargeImageIndex = 5;
            itemOutputInput.Id = m_Ribbon.Manager.GetNewItemId();
            // The face runs itemAddOutput_ItemClick, the same handler as the first entry, so
            // clicking the face marks an output or input.
            itemOutputInput.ItemClick += itemAddOutput_ItemClick;

            // The randomize check item is kept in a field so its checked state can be reached
            // outside this method. It starts checked, and its empty caption leaves only the icon
            // with the hint as text.
            m_itemRandomize = m_Ribbon.Items.CreateCheckItem("", true);
            m_itemRandomize.Hint = Localization.CreateRibbon_Randomize;
            m_itemRandomize.ImageIndex = 6;
            m_itemRandomize.Id = m_Ribbon.Manager.GetNewItemId();
            m_itemRandomize.ItemClick += itemRandomize_ItemClick;

            // The precision stop toggle also starts checked but is kept only in a local variable.
            // After this method, its state is reachable only through the event's item or the
            // ribbon's item collection.
            DevExpress.XtraBars.BarCheckItem itemPrecisionStopControl = m_Ribbon.Items.CreateCheckItem("", true);
            itemPrecisionStopControl.Hint = Localization.CreateRibbon_TogglesTheSimulationStoppingConditionsOnOff;
            itemPrecisionStopControl.ImageIndex = 7;
            itemPrecisionStopControl.Id = m_Ribbon.Manager.GetNewItemId();
            itemPrecisionStopControl.ItemClick += itemPrecisionStopControl_ItemClick;

            DevExpress.XtraBars.BarCheckItem itemPreciseStop = m_Ribbon.Items.CreateCheckItem("", false);
            itemPreciseStop.Id = m_Ribbon.Manager.GetNewItemId();
            itemPreciseStop.Enabled = false;

            // The Samples button has a caption but no icon and no handler; in the group it sits
            // directly before the samples combo.
            DevExpress.XtraBars.BarButtonItem itemSamples = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Samples);
            itemSamples.Id = m_Ribbon.Manager.GetNewItemId();

            // The combo is split in two: the repository item holds the editor settings and list,
            // and the BarEditItem, created on the ribbon's manager, places that editor on the
            // ribbon. Unlike the buttons, this edit item is given no id from GetNewItemId here.
            m_comboRepositorySamples = new RepositoryItemComboBox();
            m_itemComboSamples = new BarEditItem(m_Ribbon.Manager, m_comboRepositorySamples);
            // The initial value is taken from SessionOptions.m_Samples before any handler is
            // subscribed, so this assignment happens with no handler attached. The value does not
            // have to be one of the preset list entries.
            m_itemComboSamples.EditValue = SessionOptions.m_Samples;
            // The list offers five preset sample counts, stored as strings from smallest to
            // largest.
            m_comboRepositorySamples.Items.AddRange(new object[] { "100", "500", "1000", "5000", "10000" });
            m_itemComboSamples.EditWidth = 80;
            // Both events are hooked. Choosing a list entry also changes the edit value, so both
            // handlers can run for a single pick and must tolerate being called for the same
            // change.
            m_comboRepositorySamples.SelectedIndexChanged += comboRepositorySamples_SelectedIndexChanged;
            m_comboRepositorySamples.EditValueChanged += comboRepositorySamples_EditValueChanged;

            DevExpress.XtraBars.BarButtonItem itemSettings = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Settings);
            itemSettings.ImageIndex = 8;
            itemSettings.Id = m_Ribbon.Manager.GetNewItemId();
            itemSettings.ItemClick += itemSimulationSettings_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemStartSimulation = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_StartSimulation);
            // The start button uses large icon 6 and no small icon, so it is drawn only from
            // LargeImages.
            itemStartSimulation.LargeImageIndex = 6;
            itemStartSimulation.Id = m_Ribbon.Manager.GetNewItemId();
            itemStartSimulation.ItemClick += itemStart_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemViewResults = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_ViewResults);
            itemViewResults.ImageIndex = 11;
            itemViewResults.Id = m_Ribbon.Manager.GetNewItemId();
            itemViewResults.ItemClick += itemViewResults_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemSaveResults = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_SaveResults);
            itemSaveResults.ImageIndex = 12;
            itemSaveResults.Id = m_Ribbon.Manager.GetNewItemId();
            itemSaveResults.ItemClick += itemSaveResults_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemLoadResults = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_LoadResults);
            itemLoadResults.ImageIndex = 13;
            itemLoadResults.Id = m_Ribbon.Manager.GetNewItemId();
            itemLoadResults.ItemClick += this.itemLoadResults_ItemClick;

            // The results popup lists view, save and load results in that order.
            PopupMenu popupMenuResults = m_Ribbon.Items.CreatePopupMenu(new BarItem[] { itemViewResults, itemSaveResults, itemLoadResults});
            DevExpress.XtraBars.BarButtonItem itemResults = m_Ribbon.Items.CreateSplitButton(Localization.CreateRibbon_Results, popupMenuResults);
            itemResults.Hint = Localization.CreateRibbon_ViewSimulationResults;
            itemResults.LargeImageIndex = 7;
            itemResults.Id = m_Ribbon.Manager.GetNewItemId();
            // The face of the Results split button runs itemViewResults_ItemClick, the same
            // handler as the first popup entry.
            itemResults.ItemClick += itemViewResults_ItemClick;

            // The array order places the Samples caption button directly before
            // m_itemComboSamples, with settings, start and results after them.
            groupSimulation.ItemLinks.AddRange(new BarItem[] {itemOutputInput, m_itemRandomize, itemPrecisionStopControl,
                itemPreciseStop, itemSamples, m_itemComboSamples, itemSettings, itemStartSimulation, itemResults});

            // The fixed Name does not depend on the localized caption, so the group can be found
            // in m_pageModelRisk.Groups by this name in any language.
            groupSimulation.Name = "SimulationGroup";
            m_pageModelRisk.Groups.Add(groupSimulation);

            // The group is always built and added, and only its Visible flag follows the session
            // option. Any value other than false leaves it visible, and showing it later only
            // needs the flag flipped.
            if (SessionOptions.m_SimulationVisible == false)
            { 
                groupSimulation.Visible = false;
            } else
            {
                groupSimulation.Visible = true;
            }

            // TOOLS COMMANDS
            RibbonPageGroup groupTools = new RibbonPageGroup(Localization.ToolsMenu);

            // The three probability calculator captions are literal text and are not localized,
            // unlike most captions in this method.
            DevExpress.XtraBars.BarButtonItem itemFDensity = m_Ribbon.Items.CreateButton("f(x)");
            itemFDensity.ImageIndex = 45;
            itemFDensity.Id = m_Ribbon.Manager.GetNewItemId();
            itemFDensity.ItemClick += itemFDensity_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemFCumul = m_Ribbon.Items.CreateButton("F(x)");
            itemFCumul.ImageIndex = 46;
            itemFCumul.Id = m_Ribbon.Manager.GetNewItemId();
            itemFCumul.ItemClick += itemFCumul_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemFU = m_Ribbon.Items.CreateButton("x");
            itemFU.ImageIndex = 47;
            itemFU.Id = m_Ribbon.Manager.GetNewItemId();
            itemFU.ItemClick += itemFU_ItemClick;

            DevExpress.XtraBars.BarSubItem itemProbCalc = m_Ribbon.Items.CreateMenu(Localization.ProbCalc,
                new BarItem[] { itemFDensity, itemFCumul, itemFU });
            // Small icons 0 to 4 used here index Images, so they do not clash with large icons 0
            // to 4 on the model group's top-level items.
            itemProbCalc.ImageIndex = 0;
            itemProbCalc.Id = m_Ribbon.Manager.GetNewItemId();

            DevExpress.XtraBars.BarButtonItem itemExpert = m_Ribbon.Items.CreateButton(Localization.Expert);
            itemExpert.ImageIndex = 1;
            itemExpert.Id = m_Ribbon.Manager.GetNewItemId();
            itemExpert.ItemClick += itemExpert_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemExtremes = m_Ribbon.Items.CreateButton(Localization.Extremes);
            itemExtremes.ImageIndex = 2;
            itemExtremes.Id = m_Ribbon.Manager.GetNewItemId();
            itemExtremes.ItemClick += itemExtremes_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemDataObject = m_Ribbon.Items.CreateButton(Localization.DataObject);
            itemDataObject.ImageIndex = 3;
            itemDataObject.Id = m_Ribbon.Manager.GetNewItemId();
            itemDataObject.ItemClick += itemDataObject_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemDataViewer = m_Ribbon.Items.CreateButton(Localization.DataViewer);
            itemDataViewer.ImageIndex = 4;
            itemDataViewer.Id = m_Ribbon.Manager.GetNewItemId();
            itemDataViewer.ItemClick += itemDataViewer_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemPortfolio = m_Ribbon.Items.CreateButton(Localization.PortfolioOptimization);
            itemPortfolio.ImageIndex = 49;
            itemPortfolio.Id = m_Ribbon.Manager.GetNewItemId();
            itemPortfolio.ItemClick += itemPortfolio_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemRuin = m_Ribbon.Items.CreateButton(Localization.Ruin);
            itemRuin.ImageIndex = 50;
            itemRuin.Id = m_Ribbon.Manager.GetNewItemId();
            itemRuin.ItemClick += itemRuin_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemDepletion = m_Ribbon.Items.CreateButton(Localization.Depletion);
            itemDepletion.ImageIndex = 51;
            itemDepletion.Id = m_Ribbon.Manager.GetNewItemId();
            itemDepletion.ItemClick += itemDepletion_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemCorrMatrix = m_Ribbon.Items.CreateButton(Localization.CorrelationMatrix);
            itemCorrMatrix.ImageIndex = 52;
            itemCorrMatrix.Id = m_Ribbon.Manager.GetNewItemId();
            itemCorrMatrix.ItemClick += itemCorrMatrix_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemIntegrate = m_Ribbon.Items.CreateButton(Localization.Integrate);
            itemIntegrate.ImageIndex = 53;
            itemIntegrate.Id = m_Ribbon.Manager.GetNewItemId();
            itemIntegrate.ItemClick += itemIntegrate_ItemClick;

            // The menu order differs from the creation order. Data viewer and data object come
            // first, and the probability calculator sub-menu appears fifth as a nested menu.
            DevExpress.XtraBars.BarSubItem itemTools = m_Ribbon.Items.CreateMenu(Localization.ToolsMenu,
                new BarItem[] { itemDataViewer, itemDataObject, itemExpert, itemExtremes,
                        itemProbCalc, itemPortfolio, itemRuin, itemDepletion, itemCorrMatrix, itemIntegrate });
            itemTools.LargeImageIndex = 15;
            itemTools.Id = m_Ribbon.Manager.GetNewItemId();

            // The SIDs library is a large button placed beside the Tools menu rather than inside
            // it.
            DevExpress.XtraBars.BarButtonItem itemSIDsLibrary = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_SIDsLibrary);
            itemSIDsLibrary.LargeImageIndex = 9;
            itemSIDsLibrary.Id = m_Ribbon.Manager.GetNewItemId();
            itemSIDsLibrary.ItemClick += itemSIDs_ItemClick;

            groupTools.ItemLinks.AddRange(new BarItem[] { itemTools, itemSIDsLibrary});
            m_pageModelRisk.Groups.Add(groupTools);

            // MODELRISK COMMANDS
            RibbonPageGroup group1 = new RibbonPageGroup("ModelRisk");

            // In m_bForTam mode a separate resources group holding a single help button is built.
            // group1 then gets no settings, help or support menus, only the related-software menu
            // added later.
            if (Program.m_bForTam)
            {
                RibbonPageGroup groupResources = new RibbonPageGroup(Localization.CreateRibbon_Resources_Group);
                // Inside this branch m_bForTam is true, so the condition takes its first arm and
                // the caption is CreateRibbon_Help.
                DevExpress.XtraBars.BarButtonItem itemHelp = Program.m_bForTam
                    ? m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Help)
                    : m_Ribbon.Items.CreateButton(Localization.CreateRibbon_ModelRiskHelp);
                itemHelp.ImageIndex = 14;
                itemHelp.Id = m_Ribbon.Manager.GetNewItemId();
                itemHelp.ItemClick += itemHelp_ItemClick;
                // Both a small icon (14) and a large icon (8) are set, so the button has an image
                // at either size the ribbon draws it.
                itemHelp.LargeImageIndex = 8;
                itemHelp.Id = m_Ribbon.Manager.GetNewItemId();

                groupResources.ItemLinks.Add(itemHelp);
                // Because this group is added before group1, it sits to the left of the hidden
                // group1 on the page.
                m_pageModelRisk.Groups.Add(groupResources);
            } else
            {

                // Resources menu item
                    DevExpress.XtraBars.BarButtonItem itemHelp11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_ModelRiskHelp_Menu);
                    // This help entry shares itemHelp_ItemClick with the m_bForTam help button, so
                    // both modes open help through the same handler.
                    SetRibbonImage(itemHelp11, "icon_help.ico");
                itemHelp11.Id = m_Ribbon.Manager.GetNewItemId();
                itemHelp11.ItemClick += itemHelp_ItemClick;

                DevExpress.XtraBars.BarButtonItem itemCheckUpdates11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_CheckForUpdates);
                itemCheckUpdates11.ImageIndex = 15;
                itemCheckUpdates11.Id = m_Ribbon.Manager.GetNewItemId();
                itemCheckUpdates11.ItemClick += (itemCheckForUpdates_ItemClick);

                // The language captions are literal English words and are not localized, so they
                // read the same whatever language the interface is in. Each has its own handler.
                DevExpress.XtraBars.BarButtonItem itemLanguageEnglish = m_Ribbon.Items.CreateButton("English");
                itemLanguageEnglish.Id = m_Ribbon.Manager.GetNewItemId();
                itemLanguageEnglish.ItemClick += (itemLanguageEnglish_ItemClick);

                DevExpress.XtraBars.BarButtonItem itemLanguageFrench = m_Ribbon.Items.CreateButton("French");
                itemLanguageFrench.Id = m_Ribbon.Manager.GetNewItemId();
                itemLanguageFrench.ItemClick += (itemLanguageFrench_ItemClick);

                DevExpress.XtraBars.BarButtonItem itemLanguageRussian = m_Ribbon.Items.CreateButton("Russian");
                itemLanguageRussian.Id = m_Ribbon.Manager.GetNewItemId();
                itemLanguageRussian.ItemClick += (itemLanguageRussian_ItemClick);

                // The language menu is not added to the help menu; it is nested under the settings
                // menu built below.
                DevExpress.XtraBars.BarSubItem itemLanguage = m_Ribbon.Items.CreateMenu(Localization.CreateRibbon_Languages,
                    new BarItem[] { itemLanguageEnglish, itemLanguageFrench, itemLanguageRussian });
                itemLanguage.ImageIndex = 16;
                itemLanguage.Id = m_Ribbon.Manager.GetNewItemId();

                DevExpress.XtraBars.BarButtonItem itemAbout11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_AboutModelRisk);
                itemAbout11.ImageIndex = 17;
                itemAbout11.Id = m_Ribbon.Manager.GetNewItemId();
                itemAbout11.ItemClick += itemAbout_ItemClick;

                DevExpress.XtraBars.BarButtonItem itemVideos11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Videos);
                itemVideos11.ImageIndex = 18;
                itemVideos11.Id = m_Ribbon.Manager.GetNewItemId();
                itemVideos11.ItemClick += itemVideos_ItemClick;

                DevExpress.XtraBars.BarButtonItem itemModels11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Models);
                itemModels11.ImageIndex = 19;
                itemModels11.Id = m_Ribbon.Manager.GetNewItemId();
                itemModels11.ItemClick += itemModels_ItemClick;

                DevExpress.XtraBars.BarButtonItem itemPapers11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Papers);
                itemPapers11.ImageIndex = 20;
                itemPapers11.Id = m_Ribbon.Manager.GetNewItemId();
                itemPapers11.ItemClick += itemPapers_ItemClick;

                // The help menu holds videos, models, help, check for updates and about, in that
                // order.
                DevExpress.XtraBars.BarSubItem itemHelp1 = m_Ribbon.Items.CreateMenu(Localization.CreateRibbon_Help,
                    new BarItem[] { itemVideos11, itemModels11, itemHelp11, itemCheckUpdates11, itemAbout11 });
                SetRibbonLargeImage(itemHelp1, "icon_help.ico");
                itemHelp1.Id = m_Ribbon.Manager.GetNewItemId();

                // Settings menu item
                DevExpress.XtraBars.BarButtonItem itemHighlightSettings11 = m_Ribbon.Items.CreateButton(LangUI.StoLC("Highlight Settings", "Ribbon"));
                SetRibbonImage(itemHighlightSettings11, "HighlightSettings.ico");
                itemHighlightSettings11.Id = m_Ribbon.Manager.GetNewItemId();
                itemHighlightSettings11.ItemClick += this.itemHighlightSettings_ItemClick;

                // The settings menu nests the language sub-menu next to highlight settings, which
                // shows that sub-menus can contain other sub-menus.
                DevExpress.XtraBars.BarSubItem itemSettings1 = m_Ribbon.Items.CreateMenu(LangUI.StoLC("Settings", "Ribbon"),
                    new BarItem[] { itemLanguage, itemHighlightSettings11 });
                SetRibbonLargeImage(itemSettings1, "ModelRiskLogo.ico");
                itemSettings1.Id = m_Ribbon.Manager.GetNewItemId();

                // The search text box is built on its own new text-edit repository item, kept in a
                // field, and given the same 80-pixel edit width as the samples combo.
                m_itemEditSearch = new BarEditItem(this.m_Ribbon.Manager, new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit());
                m_itemEditSearch.EditWidth = 80;

                DevExpress.XtraBars.BarButtonItem itemSearch = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Search);
                itemSearch.ImageIndex = 21;
                itemSearch.Id = m_Ribbon.Manager.GetNewItemId();
                itemSearch.ItemClick += itemSearch_ItemClick;

                DevExpress.XtraBars.BarButtonItem itemLearn = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_ELearning);
                itemLearn.ImageIndex = 22;
                itemLearn.Id = m_Ribbon.Manager.GetNewItemId();
                itemLearn.ItemClick += itemELearning_ItemClick;

                DevExpress.XtraBars.BarButtonItem itemReportBug11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_ReportABugOrUnexpectedBehaviorOrSuggestPossibleImprovements);
                // The support entries use small icons 65 to 67, one per entry.
                itemReportBug11.ImageIndex = 65;
                itemReportBug11.Id = m_Ribbon.Manager.GetNewItemId();
                itemReportBug11.ItemClick += (itemSupportReportBug_ItemClick);

                DevExpress.XtraBars.BarButtonItem itemNewLicense11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_RenewOrTransferYourLicenseOrAcquireAdditionalLicenses);
                itemNewLicense11.ImageIndex = 66;
                itemNewLicense11.Id = m_Ribbon.Manager.GetNewItemId();
                itemNewLicense11.ItemClick += (itemSupportGetLicense_ItemClick);

                DevExpress.XtraBars.BarButtonItem itemConsultancy11 = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_EnquireAboutOurConsultancyAndTrainingServices);
                itemConsultancy11.ImageIndex = 67;
                itemConsultancy11.Id = m_Ribbon.Manager.GetNewItemId();
                itemConsultancy11.ItemClick += (itemSupportNeedConsultancy_ItemClick);

                DevExpress.XtraBars.BarSubItem itemSupport1 = m_Ribbon.Items.CreateMenu(Localization.CreateRibbon_Support,
                    new BarItem[] { itemReportBug11, itemNewLicense11, itemConsultancy11 });
                itemSupport1.LargeImageIndex = 10;
                itemSupport1.Id = m_Ribbon.Manager.GetNewItemId();

                // Settings, help and support fill group1 first; the related-software menu is added
                // after them, so it ends up last in the group.
                group1.ItemLinks.AddRange(new BarItem[] { itemSettings1, itemHelp1, itemSupport1 });
            }

            // As with the simulation group, the fixed Name lets this group be found regardless of
            // its caption.
            group1.Name = "ModelRiskGroup";
            m_pageModelRisk.Groups.Add(group1);

            // Hiding the group after it is added keeps all its items, including the
            // related-software menu added below, so setting Visible again is enough to show them.
            group1.Visible = !Program.m_bForTam;  // added at end but hidden if Tamara

            // Related software
            DevExpress.XtraBars.BarButtonItem itemTamara = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Tamara);
            itemTamara.ImageIndex = 24;
            itemTamara.Id = m_Ribbon.Manager.GetNewItemId();
            itemTamara.ItemClick += this.itemTamara_ItemClick;

            DevExpress.XtraBars.BarButtonItem itemPelican = m_Ribbon.Items.CreateButton(Localization.CreateRibbon_Pelican);
            itemPelican.ImageIndex = 25;
            itemPelican.Id = m_Ribbon.Manager.GetNewItemId();
            itemPelican.ItemClick += this.itemPelican_ItemClick;

            DevExpress.XtraBars.BarSubItem itemRelatedSoftware1 = m_Ribbon.Items.CreateMenu(Localization.CreateRibbon_RelatedSoftware_Menu,
                    new BarItem[] { itemTamara, itemPelican });
            itemRelatedSoftware1.LargeImageIndex = 11;
            itemRelatedSoftware1.Id = m_Ribbon.Manager.GetNewItemId();

            group1.ItemLinks.Add(itemRelatedSoftware1);

            // Inserting at position 1 puts the new page right after the spreadsheet's first page,
            // whose links were adjusted above, and shifts the other built-in pages right.
            // Selecting it makes it the page shown first.
            m_Ribbon.Pages.Insert(1, m_pageModelRisk);
            m_Ribbon.SelectedPage = m_pageModelRisk;

            // The minimized handler is subscribed only after the pages exist, so it is not called
            // while the pages are being built.
            m_Ribbon.MinimizedChanged += new EventHandler(m_Ribbon_MinimizedChanged);

            // The ribbon is added to the form's controls as the last step, so it is placed on the
            // form only once it is fully built.
            this.Controls.Add(m_Ribbon);

        }
    }
}
