/*
 * Displays a stage's name, type, description and the ids of its initial and final legs, and lets a
 * check box show or hide that stage on the map layers. Change_ViewLegDescription creates one when
 * the selected id names a stage.
 */
namespace FlightPlanMonitor {
    using FlightPlan;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Lógica de interacción para StageTemplate.xaml
    /// </summary>
    public partial class StageTemplate : UserControl {
        /// <summary>
        /// Kept so the visibility handlers can pass the stage id to the layers.
        /// </summary>
        private Stage stage;
        public StageTemplate(Stage stage)
            : base() {
            InitializeComponent();
            this.stage=stage;
            lblName.Content=stage.name;
            lblType.Content=stage.type;
            txtDescription.Text=stage.description;
            foreach (Leg ld in stage.initialLegs) {
                lstInitialLegs.Items.Add(ld.id);
            }
            foreach (Leg ld in stage.finalLegs) {
                lstFinalLegs.Items.Add(ld.id);
            }
            chbVisibility.Checked+=new RoutedEventHandler(chbVisibility_Checked);
            chbVisibility.Unchecked+=new RoutedEventHandler(chbVisibility_Unchecked);
        }

        /// <summary>
        /// Hides by stage id on the update layer and on the flight plan layer; either may not exist
        /// yet, so each is checked for null first.
        /// </summary>
        private void chbVisibility_Unchecked(object sender,RoutedEventArgs e) {
            if (ExchangeArea.getInstance().Up_updateLayer!=null) {
                ExchangeArea.getInstance().Up_updateLayer.ChangeLegVisibility(stage.id,Visibility.Hidden);
            }
            if (ExchangeArea.getInstance().FP_flightPlanLayer!=null) {
                ExchangeArea.getInstance().FP_flightPlanLayer.ChangeLegVisibility(stage.id,Visibility.Hidden);
            }
        }

        /// <summary>
        /// Mirror of the unchecked handler, restoring Visible on both layers.
        /// </summary>
        private void chbVisibility_Checked(object sender,RoutedEventArgs e) {
            if (ExchangeArea.getInstance().Up_updateLayer!=null) {
                ExchangeArea.getInstance().Up_updateLayer.ChangeLegVisibility(stage.id,Visibility.Visible);
            }
            if (ExchangeArea.getInstance().FP_flightPlanLayer!=null) {
                ExchangeArea.getInstance().FP_flightPlanLayer.ChangeLegVisibility(stage.id,Visibility.Visible);
            }
        }

        public void GetUpdateString() {
        }
    }
}
