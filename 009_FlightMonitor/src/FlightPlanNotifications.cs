/*
 * Listens on the shared exchange area for acknowledgements from the flight plan manager. When a
 * new flight plan has been loaded, it logs that fact and sets the FlightPlan alarm status to 100.
 */
using IcarusControls.WPF;
using VirtualAutopilotInterface;

namespace FlightMonitor
{
    public class FlightPlanNotifications
    {
        private ExchangeArea area = ExchangeArea.GetInstance();

        public FlightPlanNotifications()
        {
            area.serviceEventFired += new EventFired(area_serviceEventFired);
            area.SubscriveEvent(EventList.FlightPlanManagerACK);
        }

        void area_serviceEventFired(string id, object obj)
        {
            // FlightPlanManager - FlightMonitor
            if (id == area.UavPlate + EventList.FlightPlanManagerACK.ToString())
            {
                int code = (int)obj;

                // message is ok
                int parentCode = code / 100;
                // Example: code 100 gives parent 1 and sub-code 0, which reports a loaded plan,
                // while code 203 has parent 2 and is ignored.
                if (parentCode != 1)
                {
                    return;
                }

                int MONCode = code % 100;
                if(MONCode==0)
                {
                  LogTerminal.NewMessage("Loaded new FlightPlan in UAS");
                  area.UpdateComponentStatus(Alarms.FlightPlan, 100);
                }
            }
        }
    }
}
