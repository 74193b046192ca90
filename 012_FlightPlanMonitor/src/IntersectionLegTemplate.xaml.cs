/*
 * Shows one intersection leg of a flight plan in a panel, with its id, type and parent as labels,
 * the possible next legs in one combo box and the previous legs in another. The next-leg choice
 * picks which branch the leg's condition should take. The confirm button sends that choice as a
 * SetCondition through the ExchangeArea singleton, and each selection change raises NewCondition
 * to any subscribers with the chosen branch index. No update text is built, so GetUpdateString
 * returns an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FlightPlan;
using FlightPlanManagerInterface;

namespace FlightPlanMonitor{
    /// <summary>
    /// Interaction logic for IntersectionLegTemplate.xaml
    /// </summary>
    public partial class IntersectionLegTemplate : UserControl, LegTemplate{
        #region Fields
        private IntersectionLeg leg;
        public event EventHandler NewCondition;
        public event EventHandler NewUpdate;
        #endregion

        public IntersectionLegTemplate(IntersectionLeg leg){
            InitializeComponent();
            // The handler is attached before the items are filled, so the selections made below
            // also run it. Nothing can have subscribed to NewCondition yet at that point, so those
            // runs raise nothing.
            cmbnextleg.SelectionChanged+=new SelectionChangedEventHandler(cmbnextleg_SelectionChanged);
            this.leg = leg;
            lblId.Content = leg.id;
            lblType.Content = leg.GetType();
            if (leg.parent != null)
                lblParent.Content = leg.parent.id;
            if (leg.nextList != null)
            {
                foreach (Leg tmp in leg.nextList)
                {
                    Leg n = (Leg)tmp;
                    // Items go in nextList order with no blank entry, so a combo index equals the
                    // branch index in nextList, which both handlers below rely on.
                    cmbnextleg.Items.Add(n.id);
                }
                try{
                    cmbnextleg.SelectedItem = leg.nextCond.CondId;
                }catch{}
            }
            try{
                // The branch the condition evaluates to now overrides the CondId selection above.
                // A null entry falls back to leg.next. Any exception, such as a null nextCond or
                // an index out of range, goes to the catch, which also selects leg.next when it
                // exists.
                Leg nextleg = leg.nextList[leg.nextCond.GetResult()];
                if (nextleg != null)
                    cmbnextleg.SelectedItem = nextleg.id;
                else
                    cmbnextleg.SelectedItem = leg.next.id;
            }catch{
                if (leg.next != null)
                    cmbnextleg.SelectedItem = leg.next.id;
            }
            if (leg.prevList != null)
            {
                // The blank first entry gives an empty choice, so cmbprevleg indices are one ahead
                // of prevList indices, unlike cmbnextleg.
                cmbprevleg.Items.Add(string.Empty);
                foreach (Leg prev in leg.prevList)
                    cmbprevleg.Items.Add(prev.id);
                cmbprevleg.SelectedItem = leg.previd;
            }
            if (leg.next != null)
                lblNextCond.Content = leg.next.id;
        }

        #region FlightPlanImplementation
        public string GetUpdateString(){
            return string.Empty;
        }

        #endregion

        #region LegTemplateImplementation

        /// <summary>
        /// Both this and StageID return the leg id.
        /// </summary>
        public string LegID{
            get{return leg.id;}}

        public string StageID{
            get{return leg.id;}}
        #endregion

        private void btmSetCondition_Click(object sender, RoutedEventArgs e){
            if (cmbnextleg.SelectedItem != null){
                if (MessageBox.Show("Change Condition to "+cmbnextleg.SelectedItem.ToString()+" leg?","Confirm Change Condition",MessageBoxButton.YesNo)==MessageBoxResult.Yes){
                    // SelectedIndex is sent as the branch index, and the same SetCondition is kept
                    // as UP_CurrentCondition. 499 % 100 is 99, the value MapScreen's status
                    // handlers paint as ready.
                    ExchangeArea.getInstance().container.EventFired("ECEPL.SetCondition", new FlightPlanManagerInterface.SetCondition(leg.nextCond.CondId, cmbnextleg.SelectedIndex));
                    ExchangeArea.getInstance().UP_CurrentCondition = new FlightPlanManagerInterface.SetCondition(leg.nextCond.CondId, cmbnextleg.SelectedIndex);
                    ExchangeArea.getInstance().RecivedFPManagerACK(499);
                }
            }
        }

        private void cmbnextleg_SelectionChanged(object sender, SelectionChangedEventArgs e){
            if (NewCondition != null){
                // Looks up the selected id as a leg in the flight plan and reports its position in
                // nextList, with the condition id as sender. IndexOf gives -1 if the found leg is
                // not one of the branches.
                NewCondition(leg.nextCond.CondId,new ConditionEventArgs{index=leg.nextList.IndexOf(leg.FlightPlan.FindLeg(cmbnextleg.SelectedItem.ToString()))});
            }
        }
    }

    /// <summary>
    /// index is a position in the intersection leg's nextList.
    /// </summary>
    class ConditionEventArgs:EventArgs{public int index;}
}
