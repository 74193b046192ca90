/*
 * Receives the manager's incoming commands, checks gen_controller's state, forwards each command
 * to the controller and answers through fpma_outgoing with a numeric ACK. The hundreds digit names
 * the command (1 plan, 2 start, 3 update, 4 condition, 5 goto, 6 skip), and x00 means success.
 * Commands that carry aircraft state convert yaw, latitude and longitude from radians to degrees
 * into a FlightData, which the leg generators use as their starting point. Waypoint-reached
 * notices report the current leg only when the controller's leg instance id changes.
 */
using System;
using System.CodeDom.Compiler;
using FlightPlan;
using FlightPlanManagerInterface;
using USAL;
using log4net;

namespace FlightPlanManager
{
    class FlightPlanManagerIncoming
    {
        static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The handlers dereference both fields, so they must be assigned before any command
        /// arrives.
        /// </summary>
        public FlightPlanManagerOutgoing fpma_outgoing;
        public FPManager.Controller gen_controller;
        /// <summary>
        /// Static, so every instance shares it; starting at "" means the first other id triggers a
        /// CurrentLeg report.
        /// </summary>
        static string current_leg_inst_id = "" ;


        public void FlightPlanReceived(string fp_str, Angles angles, Speed speed, Position pos)
        {
            log.Info("Flight plan received.");

            // A plan is accepted only in Uninitialized or Ready; any other state answers 103
            // before anything is built.
            if (gen_controller.CurrentState != FPManager.Controller.State.Uninitialized && gen_controller.CurrentState != FPManager.Controller.State.Ready)
            {
                fpma_outgoing.FlightPlanManagerACK(103);
                return;
            }

            FPManager.FlightData fd = new FPManager.FlightData();
            // Yaw comes in radians: π/2 becomes a course of 90 degrees.
            fd.Course = (double)(angles.Yaw * 180.0f / Math.PI);
            FlightPlan.GPSCoords c_latitude = new FlightPlan.GPSCoords((double)pos.Latitude * 180.0 / Math.PI, true);
            FlightPlan.GPSCoords c_longitude = new FlightPlan.GPSCoords((double)pos.Longitude * 180.0 / Math.PI, false);
            // The second argument is the altitude; RF generation reads WP.altitude.Value and
            // Course from this FlightData when it starts the first leg.
            fd.WP = new FlightPlan.Waypoint((double ?)speed.True_speed, (double ?)pos.Altitude, c_latitude, c_longitude, true, null);

            try
            {
                gen_controller.SetFlightPlan(fp_str, fd);
                fpma_outgoing.FlightPlanManagerACK(100);
            }
            catch (FlightPlan.XMLFPException)
            {
                fpma_outgoing.FlightPlanManagerACK(102);
            }
            catch
            {
                fpma_outgoing.FlightPlanManagerACK(101);
            }
        }

        public void StartWpGeneration()
        {
            log.Info("Start WP generation received.");

            // With no plan set the answer is 202; any state other than Ready, such as a running
            // generation, answers 203.
            if (gen_controller.CurrentState == FPManager.Controller.State.Uninitialized)
            {
                fpma_outgoing.FlightPlanManagerACK(202);
                return;
            }

            if (gen_controller.CurrentState != FPManager.Controller.State.Ready)
            {
                fpma_outgoing.FlightPlanManagerACK(203);
                return;
            }

            try
            {
                gen_controller.Start();
                fpma_outgoing.FlightPlanManagerACK(200);
            }
            catch
            {
                fpma_outgoing.FlightPlanManagerACK(201);
            }
        }

        public void UpdateXMLReceived(string upd_str)
        {
            log.Info("Update received.");

            // An update is accepted in every state except Uninitialized.
            if (gen_controller.CurrentState == FPManager.Controller.State.Uninitialized)
            {
                fpma_outgoing.FlightPlanManagerACK(303);
                return;
            }

            try
            {
                gen_controller.UpdateFlightPlan(upd_str);
                fpma_outgoing.FlightPlanManagerACK(300);
            }
            catch (FlightPlan.XMLFPException)
            {
                fpma_outgoing.FlightPlanManagerACK(302);
            }
            catch
            {
                fpma_outgoing.FlightPlanManagerACK(301);
            }

        }

        public void GotoLeg(LegId id, Angles angles, Speed speed, Position pos)
        {
            log.Info("Goto leg received.");

            // The leg lookup runs before the state check, so an unknown leg answers 503 even when
            // no generation is running, or no plan is set.
            FlightPlan.FlightPlan plan = gen_controller.WpGenerator.FlightPlan;
            FlightPlan.Leg gotol = plan == null ? null : plan.FindLeg(id.legId);

            if (gotol == null)
            {
                fpma_outgoing.FlightPlanManagerACK(503);
                return;
            }

            // Only a running generation accepts a jump; Done, Ready and Uninitialized all answer
            // 502.
            if (gen_controller.CurrentState == FPManager.Controller.State.Done ||
                    gen_controller.CurrentState == FPManager.Controller.State.Ready ||
                    gen_controller.CurrentState == FPManager.Controller.State.Uninitialized)
            {
                fpma_outgoing.FlightPlanManagerACK(502);
                return;
            }

            FPManager.FlightData fd = new FPManager.FlightData();
            fd.Course = (double)(angles.Yaw * 180.0f / Math.PI);
            FlightPlan.GPSCoords c_latitude = new FlightPlan.GPSCoords((double)pos.Latitude * 180.0 / Math.PI, true);
            FlightPlan.GPSCoords c_longitude = new FlightPlan.GPSCoords((double)pos.Longitude * 180.0 / Math.PI, false);
            fd.WP = new FlightPlan.Waypoint((double ?)speed.True_speed, (double ?)pos.Altitude, c_latitude, c_longitude, true, null);

            try
            {
                // A false result answers 502, the same code as a wrong state.
                if (gen_controller.GotoLeg(id.legId, fd))
                    fpma_outgoing.FlightPlanManagerACK(500);
                else
                    fpma_outgoing.FlightPlanManagerACK(502);
            }
            catch
            {
                fpma_outgoing.FlightPlanManagerACK(501);
            }

            // The current leg is reported even after a failed jump, as long as the controller has
            // one.
            FlightPlan.Leg cl = gen_controller.CurrentLeg;
            if (cl != null)
                fpma_outgoing.CurrentLeg(new FlightPlanManagerInterface.LegId(cl.id, cl.stage.id));
        }

        public void SetCondition(string id, int result)
        {
            log.Info("Set condition received.");

            if (gen_controller.CurrentState == FPManager.Controller.State.Uninitialized)
            {
                fpma_outgoing.FlightPlanManagerACK(404);
                return;
            }

            // An id with no matching condition in the plan answers 402 before the controller is
            // called.
            if (gen_controller.WpGenerator.FlightPlan.FindCondition(id).Count == 0)
            {
                fpma_outgoing.FlightPlanManagerACK(402);
                return;
            }

            try
            {
                gen_controller.SetConditionResult(id, result);
                fpma_outgoing.FlightPlanManagerACK(400);
            }
            catch
            {
                fpma_outgoing.FlightPlanManagerACK(401);
            }
        }

        public void Skip(Angles angles, Speed speed, Position pos)
        {
            log.Info("Skip received");

            // Every failure (wrong state, false result or exception) answers 601, so the sender
            // cannot tell them apart.
            if (gen_controller.CurrentState == FPManager.Controller.State.Done ||
                gen_controller.CurrentState == FPManager.Controller.State.Ready ||
                gen_controller.CurrentState == FPManager.Controller.State.Uninitialized)
            {
                fpma_outgoing.FlightPlanManagerACK(601);
                return;
            }

            FPManager.FlightData fd = new FPManager.FlightData();
            fd.Course = (double)(angles.Yaw * 180.0f / Math.PI);
            FlightPlan.GPSCoords c_latitude = new FlightPlan.GPSCoords((double)pos.Latitude * 180.0 / Math.PI, true);
            FlightPlan.GPSCoords c_longitude = new FlightPlan.GPSCoords((double)pos.Longitude * 180.0 / Math.PI, false);
            fd.WP = new FlightPlan.Waypoint((double ?)speed.True_speed, (double ?)pos.Altitude, c_latitude, c_longitude, true, null);

            try
            {
                if (gen_controller.SkipLeg(fd))
                    fpma_outgoing.FlightPlanManagerACK(600);
                else
                    fpma_outgoing.FlightPlanManagerACK(601);
            }
            catch
            {
                fpma_outgoing.FlightPlanManagerACK(601);
            }

            FlightPlan.Leg cl = gen_controller.CurrentLeg;
            if (cl != null)
                fpma_outgoing.CurrentLeg(new FlightPlanManagerInterface.LegId(cl.id, cl.stage.id));
        }

        public void CurrentWaypointProcessing(id_wp idwp)
        {
            log.InfoFormat("VAS current waypoint: ({0}) leg:{1} stage:{2}", idwp.id_ref, idwp.id_leg, idwp.id_stage);
            
            // CurrentLeg and CurrentLegInstId are read after this call, so they hold the
            // controller's values once the reached waypoint has been passed on.
            gen_controller.NotifyWpReached(idwp.id_ref);
            FlightPlan.Leg cl = gen_controller.CurrentLeg;
            String clid = gen_controller.CurrentLegInstId;

            // The comparison is by leg instance id, not by leg: more waypoints from the same
            // instance send nothing. If the leg is null, the id is still stored, so that id is not
            // reported later.
            if (clid != current_leg_inst_id)
            {
                current_leg_inst_id = clid;
                FlightPlanManagerInterface.LegId cli = null;

                if (cl != null)
                {
                    cli = new FlightPlanManagerInterface.LegId(cl.ID, cl.stage.ID);
                    fpma_outgoing.CurrentLeg(cli);
                }
                else
                    log.Warn("Current leg is null");
            }
        }

    }
}
