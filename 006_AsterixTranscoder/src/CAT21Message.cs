using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Class defines the ASTERIX data transcoder message structure for Category 21.
    /// </summary>
    public class CAT21Message : AsterixMessage
    {
        #region Attributes
        /// <summary>
        /// The eight presence bits in octet 1 refer respectively to the following
        /// data items or subfields:
        /// </summary>
        public enum CAT21FSPEC : int
        {
            /* Data Item I021/010 Data Source Identificationdescription */
            DATA_SOURCE_IDENTIFICATION,
            /* Data Item I021/040 Target Report Descriptor description */
            TARGET_REPORT_DESCRIPTOR,
            /* Data Item I021/073 Time Of Day description */
            TIME_OF_DAY,
            /* Data Item I021/0130 Position in WGS-84 Co-ordinates description */
            POSITION,
            /* Data Item I021/080 Target Address description */
            TARGET_ADDRESS,
            /* Data Item I021/140 Geometric Altitude description */
            GEOMETRIC_ALTITUDE,
            /* Data Item I021/090 Figure of Merit description */
            FIGURE_OF_MERIT,
            /* Data Item I021/210 Link Technology Indicator description */
            LINK_TECHNOLOGY_INDICATOR,
            /* Data Item I021/230 Roll Angle description */
            ROLL_ANGLE,
            /* Data Item I021/145 Flight Level description */
            FLIGHT_LEVEL,
            /* Data Item I021/150 Airspeed description */
            AIR_SPEED,
            /* Data Item I021/151 True Airspeed description */
            TRUE_AIR_SPEED,
            /* Data Item I021/152 Magnetic Heading description */
            MAGNETIC_HEADING,
            /* Data Item I021/155 Barometric Vertical Rate description */
            BAROMETRIC_VERTICAL_RATE,
            /* Data Item I021/157 Geometric Vertical Rate description */
            GEOMETRIC_VERTICAL_RATE,
            /* Data Item I021/160 Ground Vector description */
            GROUND_VECTOR,
            /* Data Item I021/165 Rate of Turn description */
            RATE_OF_TURN,
            /* Data Item I021/170 Target Identification description */
            TARGET_IDENTIFICATION,
            /* Data Item I021/095 Velocity Accuracy description */
            VELOCITY_ACCURACY,
            /* Data Item I021/077 Time Of day Accuracy description */
            TIME_OF_DAY_ACCURACY,
            /* Data Item I021/220 Target Status description */
            TARGET_STATUS,
            /* Data Item I021/020 Emitter Category description */
            EMITTER_CATEGORY,
            /* Data Item I021/146 Met Information description */
            MET_REPORT,
            /* Data Item I021/148 Intermediate State Selected Altitude description */
            INTER_STATE_SEL_ALT,
            /* Data Item I021/110 Final State Selected Altitude description */
            FINAL_STATE_SEL_ALT,
            /* Data Item I021/016 Trajectory Intent description*/
            TRAJECTORY_INTENT,
            /* Data Item RE, Reserved Expansion Field */
            RESERVED_EXPANSION_FIELD,
            /* Data Item SP, Special Purpose Field */
            SPECIAL_PURPOSE_FIELD
        }



        // array that holds  cat21fspec enumerator items in message
        protected CAT21FSPEC[] specs;

        // array that indicates which fields are mandatory.
        private bool[] compulsory;
        // array that indicates which compulsory fields were used in messages
        private bool[] actCompulsory;
        // temporary datafield list (before adding to message)
        private List<DataFields> df;
        #endregion


        #region DataFields
        /// <summary>
        /// Variables holding data fields are listed.
        /// </summary>
        protected DataSourceIdentification dataSourceIdentification;
        protected EmitterCategory emitterCategory;
        protected TimeOfDay timeOfDay;
        protected TimeOfDayAccuracy timeOfDayAccuracy;
        protected TargetReportDescriptor targetReportDescritor;
        protected TargetAddress targetAddress;
        protected FigureOfMerit figureOfMerit;
        protected VelocityAccuracy velocityAccuracy;
        protected TrajectoryIntent trajectoryIntent;
        /// <summary>
        /// trajectoryIntentStatus, trajectoryIntentData, rateOfTurnValue and the wind, temperature
        /// and turbulence fields are subfields. They have no CAT21FSPEC entry, no flag and no
        /// getter in this class.
        /// </summary>
        protected TrajectoryIntentStatus trajectoryIntentStatus;
        protected TrajectoryIntentData trajectoryIntentData;
        protected PositionCoordinates positionCoordinates;
        protected GeometricAltitude geometricAltitude;
        protected FlightLevel flightLevel;
        protected IntermediateStateSelectedAltitude intermediateStateSelectedAltitude;
        protected FinalStateSelectedAltitude finalStateSelectedAltitude;
        protected AirSpeed airSpeed;
        protected TrueAirspeed trueAirSpeed;
        protected MagneticHeading magneticHeading;
        protected BarometricVerticalRate barometricVerticalRate;
        protected GeometricVerticalRate geometricVerticalRate;
        protected GroundVector groundVector;
        protected RateOfTurn rateOfTurn;
        protected RateOfTurnValue rateOfTurnValue;
        protected TargetIdentification targetIdentification;
        protected TargetStatus targetStatus;
        protected LinkTechnologyIndicator linkTechnologyIndicator;
        protected MetInformation metInformation;
        protected WindSpeed windSpeed;
        protected WindDirection windDirection;
        protected Temperature temperature;
        protected Turbulence turbulence;
        protected RollAngle rollAngle;
        #endregion

        #region Initialize
        /// <summary>
        /// Sets compulsory messages and processes byte message stream. 
        /// </summary>
        /// <param name="data">Message byte stream</param>
        public CAT21Message(byte[] data) : base(data)
        {
            // specs must be built before ProcessBytes, which walks it.
            FspecMapping();
            // This is indexed by CAT21FSPEC ordinal. The required items are
            // DATA_SOURCE_IDENTIFICATION (0), TIME_OF_DAY (2), TARGET_ADDRESS (4),
            // GEOMETRIC_ALTITUDE (5) and INTER_STATE_SEL_ALT (23).
            compulsory = new[] {
            true,false,true,false,true,true,false,false,false,false,false,
            false,false,false,false,false,false,false,false,false,false,
            false,false,true,false,false};
            // The 26 flags cover ordinals 0 to 25. RESERVED_EXPANSION_FIELD and
            // SPECIAL_PURPOSE_FIELD have no flag, so their ordinals must never be used as an index
            // here.
            actCompulsory = new bool[26];
            df = new List<DataFields>();
            // This runs last because it writes into actCompulsory and the other arrays, which must
            // already exist.
            ProcessBytes();
        }

        /// <summary>
        /// Constructor used to build message manually
        /// </summary>
        public CAT21Message () : base (21)
        {
            // FspecMapping and ProcessBytes are not called here, so specs stays unset. A message
            // built this way is encoded from actCompulsory and the values given to the setters.
            compulsory = new[] {
            true,false,true,false,true,true,false,false,false,false,false,
            false,false,false,false,false,false,false,false,false,false,
            false,false,true,false,false};
            actCompulsory = new bool[26];
            df = new List<DataFields>();
        }
        #endregion

        #region CAT21 methods

        /// <summary>
        /// CAT21 FSPEC message mapping table
        /// </summary>
        protected override void FspecMapping()
        {
            List<CAT21FSPEC> specsTemp = new List<CAT21FSPEC>();
            foreach (ushort spec in fspec)
            {
                // The numeric FSPEC position becomes the enum value directly, so the enum's
                // declaration order must match the CAT21 bit order.
                specsTemp.Add((CAT21FSPEC)spec);
            }
            specs = specsTemp.ToArray();
        }

        /// <summary>
        /// Processes ASTERIX byte stream and translates
        /// it to the datafields in the message.
        /// </summary>
        protected override void ProcessBytes()
        {
            byte[] subset;
            // This copy keeps the full input so it can be put back after parsing. The reads below
            // always copy from offset 0, so they rely on RemoveFromData taking the consumed bytes
            // off the front of data.
            byte[] temp = (byte[])data.Clone();
            List<DataFields> dataFieldsTemp = new List<DataFields>();
            bool FX, TIS, TID;
            int repetition;
            bool WS, WD, TMP, TRB, FX_MET;

            // Items must be consumed in the order specs lists them, since each read starts where
            // the previous one ended. An item with no case below, such as RESERVED_EXPANSION_FIELD
            // or SPECIAL_PURPOSE_FIELD, consumes nothing.
            foreach (CAT21FSPEC spec in specs)
            {
                switch (spec)
                {
                    case CAT21FSPEC.DATA_SOURCE_IDENTIFICATION:
                        subset = new byte[2];
                        // Array.Copy throws ArgumentException when fewer bytes remain than the
                        // item needs. The same holds for every case below, and the exception then
                        // leaves before data is restored from temp.
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        dataSourceIdentification = new DataSourceIdentification(subset);
                        dataFieldsTemp.Add(dataSourceIdentification);
                        // Parsing sets the same flags as the setters, so getters and
                        // CheckCompulsoryFields behave the same on received and on built messages.
                        actCompulsory[(int)CAT21FSPEC.DATA_SOURCE_IDENTIFICATION] = true;
                        break;

                    case CAT21FSPEC.EMITTER_CATEGORY:
                        subset = new byte[1];
                        Array.Copy(data, 0, subset, 0, 1);
                        RemoveFromData(1);
                        emitterCategory = new EmitterCategory(subset);
                        dataFieldsTemp.Add(emitterCategory);
                        actCompulsory[(int)CAT21FSPEC.EMITTER_CATEGORY] = true;
                        break;

                    case CAT21FSPEC.TIME_OF_DAY:
                        subset = new byte[3];
                        Array.Copy(data, 0, subset, 0, 3);
                        RemoveFromData(3);
                        timeOfDay = new TimeOfDay(subset);
                        dataFieldsTemp.Add(timeOfDay);
                        actCompulsory[(int)CAT21FSPEC.TIME_OF_DAY] = true;
                        break;

                    case CAT21FSPEC.TIME_OF_DAY_ACCURACY:
                        subset = new byte[1];
                        Array.Copy(data, 0, subset, 0, 1);
                        RemoveFromData(1);
                        timeOfDayAccuracy = new TimeOfDayAccuracy(subset);
                        dataFieldsTemp.Add(timeOfDayAccuracy);
                        actCompulsory[(int)CAT21FSPEC.TIME_OF_DAY_ACCURACY] = true;
                        break;
                        
                    case CAT21FSPEC.TARGET_REPORT_DESCRIPTOR:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        targetReportDescritor = new TargetReportDescriptor(subset);
                        dataFieldsTemp.Add(targetReportDescritor);
                        actCompulsory[(int)CAT21FSPEC.TARGET_REPORT_DESCRIPTOR] = true;
                        break;

                    case CAT21FSPEC.TARGET_ADDRESS:
                        subset = new byte[3];
                        Array.Copy(data, 0, subset, 0, 3);
                        RemoveFromData(3);
                        targetAddress = new TargetAddress(subset);
                        dataFieldsTemp.Add(targetAddress);
                        actCompulsory[(int)CAT21FSPEC.TARGET_ADDRESS] = true;
                        break;

                    case CAT21FSPEC.FIGURE_OF_MERIT:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        figureOfMerit = new FigureOfMerit(subset);
                        dataFieldsTemp.Add(figureOfMerit);
                        actCompulsory[(int)CAT21FSPEC.FIGURE_OF_MERIT] = true;
                        break;

                    case CAT21FSPEC.VELOCITY_ACCURACY:
                        subset = new byte[1];
                        Array.Copy(data, 0, subset, 0, 1);
                        RemoveFromData(1);
                        velocityAccuracy = new VelocityAccuracy(subset);
                        dataFieldsTemp.Add(velocityAccuracy);
                        actCompulsory[(int)CAT21FSPEC.VELOCITY_ACCURACY] = true;
                        break;

                    case CAT21FSPEC.TRAJECTORY_INTENT:
                        subset = new byte[1];
                        Array.Copy(data, 0, subset, 0, 1);
                        RemoveFromData(1);
                        trajectoryIntent = new TrajectoryIntent(subset);
                        dataFieldsTemp.Add(trajectoryIntent);
                        // Bits of the primary octet decide which subfields follow. None of them is
                        // read unless this FX is set.
                        FX = false;
                        trajectoryIntent.GetFX(out FX);
                        TIS = false;
                        trajectoryIntent.GetTIS(out TIS);
                        TID = false;
                        trajectoryIntent.GetTID(out TID);
                        // The one-octet status subfield precedes the intent data, so it is read
                        // first.
                        if (FX && TIS)
                        {
                            subset = new byte[1];
                            Array.Copy(data, 0, subset, 0, 1);
                            RemoveFromData(1);
                            trajectoryIntentStatus = new TrajectoryIntentStatus(subset);
                            dataFieldsTemp.Add(trajectoryIntentStatus);
                            // From here FX refers to the status octet. Intent data follows only if
                            // this second FX and the TID bit from the primary octet are both set.
                            trajectoryIntentStatus.GetFX(out FX);
                            if (FX && TID)
                            {
                                subset = new byte[1];
                                Array.Copy(data, 0, subset, 0, 1);
                                RemoveFromData(1);
                                // The REP octet gives the number of trajectory points that follow.
                                repetition = (int)Tools.ProcessOctet(subset, 1, 0, false);
                                // Each point takes 15 octets. Example: REP 2 reads 30 more bytes,
                                // 31 counting the REP octet; REP 0 reads nothing more.
                                subset = new byte[repetition * 15];
                                Array.Copy(data, 0, subset, 0, repetition * 15);
                                RemoveFromData(repetition * 15);
                                trajectoryIntentData = new TrajectoryIntentData(repetition, subset);
                                dataFieldsTemp.Add(trajectoryIntentData);
                            }
                        }
                        else if(FX && TID)
                        {
                            subset = new byte[1];
                            Array.Copy(data, 0, subset, 0, 1);
                            RemoveFromData(1);
                            repetition = (int)Tools.ProcessOctet(subset, 1, 0, false);
                            subset = new byte[repetition * 15];
                            Array.Copy(data, 0, subset, 0, repetition * 15);
                            RemoveFromData(repetition * 15);
                            trajectoryIntentData = new TrajectoryIntentData(repetition, subset);
                            dataFieldsTemp.Add(trajectoryIntentData);
                        }
                        // Only the primary item is flagged, because the status and data subfields
                        // have no FSPEC bit of their own.
                        actCompulsory[(int)CAT21FSPEC.TRAJECTORY_INTENT] = true;
                        break;

                    case CAT21FSPEC.POSITION:
                        subset = new byte[6];
                        Array.Copy(data, 0, subset, 0, 6);
                        RemoveFromData(6);
                        positionCoordinates = new PositionCoordinates(subset);
                        dataFieldsTemp.Add(positionCoordinates);
                        actCompulsory[(int)CAT21FSPEC.POSITION] = true;
                        break;

                    case CAT21FSPEC.GEOMETRIC_ALTITUDE:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        geometricAltitude = new GeometricAltitude(subset);
                        dataFieldsTemp.Add(geometricAltitude);
                        actCompulsory[(int)CAT21FSPEC.GEOMETRIC_ALTITUDE] = true;
                        break;


                    case CAT21FSPEC.FLIGHT_LEVEL:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        flightLevel = new FlightLevel(subset);
                        actCompulsory[(int)CAT21FSPEC.FLIGHT_LEVEL] = true;
                        dataFieldsTemp.Add(flightLevel);
                        break;

                    case CAT21FSPEC.INTER_STATE_SEL_ALT:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        intermediateStateSelectedAltitude = new IntermediateStateSelectedAltitude(subset);
                        dataFieldsTemp.Add(intermediateStateSelectedAltitude);
                        actCompulsory[(int)CAT21FSPEC.INTER_STATE_SEL_ALT] = true;
                        break;

                    case CAT21FSPEC.FINAL_STATE_SEL_ALT:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        finalStateSelectedAltitude = new FinalStateSelectedAltitude(subset);
                        dataFieldsTemp.Add(finalStateSelectedAltitude);
                        actCompulsory[(int)CAT21FSPEC.FINAL_STATE_SEL_ALT] = true;
                        break;

                    case CAT21FSPEC.AIR_SPEED:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        airSpeed = new AirSpeed(subset);
                        dataFieldsTemp.Add(airSpeed);
                        actCompulsory[(int)CAT21FSPEC.AIR_SPEED] = true;
                        break;

                    case CAT21FSPEC.TRUE_AIR_SPEED:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        trueAirSpeed = new TrueAirspeed(subset);
                        dataFieldsTemp.Add(trueAirSpeed);
                        actCompulsory[(int)CAT21FSPEC.TRUE_AIR_SPEED] = true;
                        break;

                    case CAT21FSPEC.MAGNETIC_HEADING:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        magneticHeading = new MagneticHeading(subset);
                        dataFieldsTemp.Add(magneticHeading);
                        actCompulsory[(int)CAT21FSPEC.MAGNETIC_HEADING] = true;
                        break;

                    case CAT21FSPEC.BAROMETRIC_VERTICAL_RATE:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        barometricVerticalRate = new BarometricVerticalRate(subset);
                        dataFieldsTemp.Add(barometricVerticalRate);
                        actCompulsory[(int)CAT21FSPEC.BAROMETRIC_VERTICAL_RATE] = true;
                        break;

                    case CAT21FSPEC.GEOMETRIC_VERTICAL_RATE:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        geometricVerticalRate = new GeometricVerticalRate(subset);
                        dataFieldsTemp.Add(geometricVerticalRate);
                        actCompulsory[(int)CAT21FSPEC.GEOMETRIC_VERTICAL_RATE] = true;
                        break;

                    case CAT21FSPEC.GROUND_VECTOR:
                        subset = new byte[4];
                        Array.Copy(data, 0, subset, 0, 4);
                        RemoveFromData(4);
                        groundVector = new GroundVector(subset);
                        dataFieldsTemp.Add(groundVector);
                        actCompulsory[(int)CAT21FSPEC.GROUND_VECTOR] = true;
                        break;

                    case CAT21FSPEC.RATE_OF_TURN:
                        // This peeks at the first octet before copying. Its lowest bit is FX, and
                        // when it is set a second octet follows. Example: 0x81 takes two octets,
                        // 0x80 takes one.
                        int rotLength = (data[0] & 0x01) != 0 ? 2 : 1;
                        subset = new byte[rotLength];
                        Array.Copy(data, 0, subset, 0, rotLength);
                        RemoveFromData(rotLength);
                        rateOfTurn = new RateOfTurn(subset);
                        dataFieldsTemp.Add(rateOfTurn);
                        actCompulsory[(int)CAT21FSPEC.RATE_OF_TURN] = true;
                        break;
                        
                    case CAT21FSPEC.TARGET_IDENTIFICATION:
                        subset = new byte[6];
                        Array.Copy(data, 0, subset, 0, 6);
                        RemoveFromData(6);
                        targetIdentification = new TargetIdentification(subset);
                        dataFieldsTemp.Add(targetIdentification);
                        actCompulsory[(int)CAT21FSPEC.TARGET_IDENTIFICATION] = true;
                        break;

                    case CAT21FSPEC.TARGET_STATUS:
                        subset = new byte[1];
                        Array.Copy(data, 0, subset, 0, 1);
                        RemoveFromData(1);
                        targetStatus = new TargetStatus(subset);
                        dataFieldsTemp.Add(targetStatus);
                        actCompulsory[(int)CAT21FSPEC.TARGET_STATUS] = true;
                        break;

                    case CAT21FSPEC.LINK_TECHNOLOGY_INDICATOR:
                        subset = new byte[1];
                        Array.Copy(data, 0, subset, 0, 1);
                        RemoveFromData(1);
                        linkTechnologyIndicator = new LinkTechnologyIndicator(subset);
                        dataFieldsTemp.Add(linkTechnologyIndicator);
                        actCompulsory[(int)CAT21FSPEC.LINK_TECHNOLOGY_INDICATOR] = true;
                        break;

                    case CAT21FSPEC.MET_REPORT:
                        subset = new byte[1];
                        Array.Copy(data, 0, subset, 0, 1);
                        RemoveFromData(1);
                        metInformation = new MetInformation(subset);
                        dataFieldsTemp.Add(metInformation);
                        FX_MET = false;
                        // Subfield presence comes from bits in the primary octet, and none is read
                        // unless its FX is set.
                        metInformation.GetFX(out FX_MET);
                        WS = false;
                        WD = false;
                        TMP = false;
                        TRB = false;
                        metInformation.GetWS(out WS);
                        metInformation.GetWD(out WD);
                        metInformation.GetTMP(out TMP);
                        metInformation.GetTRB(out TRB);
                        // Subfields follow in the order wind speed, wind direction, temperature,
                        // turbulence, taking 2, 2, 2 and 1 octets. Keep this order, since each
                        // read starts where the previous one ended. Example: all four present take
                        // 1 + 7 = 8 octets.
                        if (FX_MET && WS)
                        {
                            subset = new byte[2];
                            Array.Copy(data, 0, subset, 0, 2);
                            RemoveFromData(2);
                            windSpeed = new WindSpeed(subset);
                            dataFieldsTemp.Add(windSpeed);
                        }
                        
                        if (FX_MET && WD)
                        {
                            subset = new byte[2];
                            Array.Copy(data, 0, subset, 0, 2);
                            RemoveFromData(2);
                            windDirection = new WindDirection(subset);
                            dataFieldsTemp.Add(windDirection);
                        }
                        
                        if (FX_MET && TMP)
                        {
                            subset = new byte[2];
                            Array.Copy(data, 0, subset, 0, 2);
                            RemoveFromData(2);
                            temperature = new Temperature(subset);
                            dataFieldsTemp.Add(temperature);
                        }
                        
                        if (FX_MET && TRB)
                        {
                            subset = new byte[1];
                            Array.Copy(data, 0, subset, 0, 1);
                            RemoveFromData(1);
                            turbulence = new Turbulence(subset);
                            dataFieldsTemp.Add(turbulence);
                        }
                        actCompulsory[(int)CAT21FSPEC.MET_REPORT] = true;
                        break;
                    case CAT21FSPEC.ROLL_ANGLE:
                        subset = new byte[2];
                        Array.Copy(data, 0, subset, 0, 2);
                        RemoveFromData(2);
                        rollAngle = new RollAngle(subset);
                        dataFieldsTemp.Add(rollAngle);
                        actCompulsory[(int)CAT21FSPEC.ROLL_ANGLE] = true;
                        break;
                }
            }
            // This restores the full record, so later users of data see the bytes the reads above
            // consumed.
            data = temp;
            // Subfields are stored as separate entries after their parent, so this array can be
            // longer than the number of FSPEC items.
            dataFields = dataFieldsTemp.ToArray();
        }
        #endregion


        #region setSubfield methods

        /// <summary>
        /// Creates data source identification class.
        /// </summary>
        /// <param name="SAC">System Area Code</param>
        /// <param name="SIC">System Identification Code</param>
        public void SetDataSourceIdentification(int SAC, int SIC)
        {
            dataSourceIdentification = new DataSourceIdentification(SAC, SIC);
            // Setting the flag makes the item visible to its getter, to CheckCompulsoryFields, to
            // the FSPEC and to CreateMessage. A later call replaces the stored object.
            actCompulsory[(int)CAT21FSPEC.DATA_SOURCE_IDENTIFICATION] = true;
            df.Add(dataSourceIdentification);
        }
        
        /// <summary>
        /// Gets the triplet specifying the transmitting system.
        /// </summary>
        /// <returns>Data Source Identification class with the key used to query the transmitting system.</returns>
        public DataSourceIdentification GetDataSourceIdentification()
        {
            // This returns null when the item was neither parsed nor set; the field itself is
            // never cleared.
            if (actCompulsory[(int)CAT21FSPEC.DATA_SOURCE_IDENTIFICATION])
                return dataSourceIdentification;

            return null;
        }

        /// <summary>
        /// Creates Target Report Descriptor extended from 2 to 4 octets.
        /// </summary>
        /// <param name="DCR">Differential Correction</param>
        /// <param name="GBS">Ground Bit Set</param>
        /// <param name="SIM">Simulated Target</param>
        /// <param name="TST">Test Target</param>
        /// <param name="RAB">Report from Field Monitor (fixed transponder)</param>
        /// <param name="SAA">Equipment capable to provide Selected Altitudein in ADS-B Aircraft derived Aircraft Address </param>
        /// <param name="SPI">Special position identification</param>
        /// <param name="ATP">Address Type</param>
        /// <param name="ARC">Rate of change of Altitude</param>
        public void SetTargetReportDescriptor(bool DCR, bool GBS, bool SIM, bool TST,
            bool RAB, bool SAA, bool SPI, TargetReportDescriptor.eATP ATP,
            TargetReportDescriptor.eARC ARC)
        {
            targetReportDescritor = new TargetReportDescriptor(DCR, GBS, SIM,
                                                                TST, RAB, SAA,
                                                                SPI, ATP, ARC);
            actCompulsory[(int)CAT21FSPEC.TARGET_REPORT_DESCRIPTOR] = true;
            df.Add(targetReportDescritor);
        }

        /// <summary>
        /// Returns Target Report Descriptor class
        /// </summary>
        /// <returns>A class that indicates how a target report was detected and processed by the Surveillance Data Processing function</returns>
        public TargetReportDescriptor GetTargetReportDescriptor()
        {
            if (actCompulsory[(int)CAT21FSPEC.TARGET_REPORT_DESCRIPTOR])
                return targetReportDescritor;

            return null;
        }

        /// <summary>
        /// Creates the reference time when the aircraft state was reported.
        /// </summary>
        /// <param name="timeOfDay">time in seconds</param>
        public void SetTimeOfDay(double timeOfDay)
        {
            this.timeOfDay = new TimeOfDay(timeOfDay);
            actCompulsory[(int)CAT21FSPEC.TIME_OF_DAY] = true;
            df.Add(this.timeOfDay);
        }

        /// <summary>
        /// Returns Time Of Day class
        /// </summary>
        /// <returns>A class that indicates the UTC time of applicability of the Mode-S or ADS-B report</returns>
        public TimeOfDay GetTimeOfDay()
        {
            if (actCompulsory[(int)CAT21FSPEC.TIME_OF_DAY])
                return timeOfDay;

            return null;
        }

        /// <summary>
        /// Creates two components of Geographic Coordinates in WGS-84 reference system
        /// </summary>
        /// <param name="latitude">Latitude in Degrees</param>
        /// <param name="longitude">Longitude in Degrees</param>
        public void SetPositionCoordinates(double latitude, double longitude)
        {
            positionCoordinates = new PositionCoordinates(latitude, longitude);
            actCompulsory[(int)CAT21FSPEC.POSITION] = true;
            df.Add(positionCoordinates);
        }

        /// <summary>
        /// Returns Position Coordinates class
        /// </summary>
        /// <returns>A class that holds the position in WGS-84 co-ordinates</returns>
        public PositionCoordinates GetPositionCoordinates()
        {
            if (actCompulsory[(int)CAT21FSPEC.POSITION])
                return positionCoordinates;

            return null;
        }

        /// <summary>
        /// Creates 24 bits aircraft address.
        /// </summary>
        /// <param name="targetAddress">Target Address</param>
        public void SetTargetAddress(uint targetAddress)
        {
            this.targetAddress = new TargetAddress(targetAddress);
            actCompulsory[(int)CAT21FSPEC.TARGET_ADDRESS] = true;
            df.Add(this.targetAddress);
        }

        /// <summary>
        /// Gets target address.
        /// </summary>
        /// <returns>24 bit aircraft address</returns>
        public TargetAddress GetTargetAddress()
        {
            if (actCompulsory[(int)CAT21FSPEC.TARGET_ADDRESS])
                return targetAddress;

            return null;
        }

        /// <summary>
        /// Creates Indicates the difference between the Height above an ellipsoid (of WGS-84)
        /// </summary>
        /// <param name="altitude">Geometric Altitude in Feet</param>
        public void SetGeometricAltitude(double altitude)
        {
            geometricAltitude = new GeometricAltitude(altitude);
            actCompulsory[(int)CAT21FSPEC.GEOMETRIC_ALTITUDE] = true;
            df.Add(geometricAltitude);
        }

        /// <summary>
        /// Gets the Geometric Altitude class
        /// </summary>
        /// <returns>A class that indicates the difference between the height above an ellipsoid (such as WGS-84)</returns>
        public GeometricAltitude GetGeometricAltitude()
        {
            if (actCompulsory[(int)CAT21FSPEC.GEOMETRIC_ALTITUDE])
                return geometricAltitude;               

            return null;
        }

        /// <summary>
        /// Creates Vertical and horizontal accuracies of position in WGS84 co-ordinates.
        /// </summary>
        /// <param name="AC">Accuracy for Along track and Cross track position in WGS84 co-ordinates</param>
        /// <param name="MN">Accuracy for Along track Position in WGS84 co-ordinates</param>
        /// <param name="DC">Accuracy for Cross track Position in WGS84 co-ordinates</param>
        /// <param name="positionAccuracy">Position (Their best value is 29 hex</param>
        public void SetFigureOfMerit(FigureOfMerit.eAC AC, FigureOfMerit.eMN MN,
            FigureOfMerit.eDC DC, ushort positionAccuracy)
        {
            figureOfMerit = new FigureOfMerit(AC, MN, DC, positionAccuracy);
            actCompulsory[(int)CAT21FSPEC.FIGURE_OF_MERIT] = true;
            df.Add(figureOfMerit);
        }

        /// <summary>
        /// Returns horizontal and vertical accuracy of the position.
        /// </summary>
        /// <returns>Figure Of Merit class</returns>
        public FigureOfMerit GetFigureOfMerit()
        {
            if (actCompulsory[(int)CAT21FSPEC.FIGURE_OF_MERIT])
                return figureOfMerit;

            return null;
        }

        /// <summary>
        /// Creates an indication of the down link technology.
        /// </summary>
        /// <param name="DTI">1090 Mhz Extended Squitter</param>
        /// <param name="MDS">Mode S Data Link</param>
        /// <param name="UAT">UAT</param>
        /// <param name="VDL">VDL</param>
        /// <param name="OTR">Other</param>
        public void SetLinkTechnologyIndicator(bool DTI, bool MDS, bool UAT, bool VDL, bool OTR)
        {
            linkTechnologyIndicator = new LinkTechnologyIndicator(DTI, MDS, UAT, VDL, OTR);
            actCompulsory[(int)CAT21FSPEC.LINK_TECHNOLOGY_INDICATOR] = true;
            df.Add(linkTechnologyIndicator);
        }

        /// <summary>
        /// Gets the link technology indicator.
        /// </summary>
        /// <returns>A class that indicates the down link technology</returns>
        public LinkTechnologyIndicator GetLinkTechnologyIndicator()
        {
            if (actCompulsory[(int)CAT21FSPEC.LINK_TECHNOLOGY_INDICATOR])
                return linkTechnologyIndicator;

            return null;
        }

        /// <summary>
        /// Creates a value of the aircraft roll angle.
        /// </summary>
        /// <param name="rollAngle">Aircraft roll angle in degrees</param>
        public void SetRollAngle(double rollAngle)
        {
            this.rollAngle = new RollAngle(rollAngle);
            actCompulsory[(int)CAT21FSPEC.ROLL_ANGLE] = true;
            df.Add(this.rollAngle);
        }

        /// <summary>
        /// Returns roll angle of the aircraft
        /// </summary>
        /// <returns>A class that holds the description of current Roll angle value</returns>
        public RollAngle GetRollAngle()
        {
            if (actCompulsory[(int)CAT21FSPEC.ROLL_ANGLE])
                return rollAngle;

            return null;
        }

        /// <summary>
        /// Creates the flight level in binary representation
        /// </summary>
        /// <param name="flightLevel">Flight Level in Feet</param>
        public void SetFlightLevel(double flightLevel)
        {
            this.flightLevel = new FlightLevel(flightLevel);
            actCompulsory[(int)CAT21FSPEC.FLIGHT_LEVEL] = true;
            df.Add(this.flightLevel);
        }

        /// <summary>
        /// Returns flight level
        /// </summary>
        /// <returns>Flight Level class</returns>
        public FlightLevel GetFlightLevel()
        {
            if (actCompulsory[(int)CAT21FSPEC.FLIGHT_LEVEL])           
                return flightLevel;

            return null;
        }

        /// <summary>
        /// Sets air speed message
        /// </summary>
        /// <param name="IM">Air Speed flag</param>
        /// <param name="airspeed">Air Speed in Knots</param>
        public void SetAirspeed (bool IM, double airspeed)
        {
            this.airSpeed = new AirSpeed(IM, airspeed);
            actCompulsory[(int)CAT21FSPEC.AIR_SPEED] = true;
            df.Add(this.airSpeed);
        }

        /// <summary>
        /// Returns Air Speed class
        /// </summary>
        /// <returns>Air speed data field</returns>
        public AirSpeed GetAirSpeed()
        {
            if (actCompulsory[(int)CAT21FSPEC.AIR_SPEED])
                return airSpeed;

            return null;
        }
        
        /// <summary>
        /// Creates field that holds the True Airspeed
        /// </summary>
        /// <param name="trueAirspeed">True airspeed (TAS) in Knots</param>
        public void SetTrueAirSpeed(int trueAirspeed)
        {
            this.trueAirSpeed = new TrueAirspeed(trueAirspeed);
            actCompulsory[(int)CAT21FSPEC.TRUE_AIR_SPEED] = true;
            df.Add(this.trueAirSpeed);
        }

        /// <summary>
        /// Gets true air speed
        /// </summary>
        /// <returns>True Airspeed field</returns>
        public TrueAirspeed GetTrueAirSpeed()
        {
            if (actCompulsory[(int)CAT21FSPEC.TRUE_AIR_SPEED])
                return this.trueAirSpeed;

            return null;
        }

        /// <summary>
        /// Creates Magnetic Heading message. 
        /// </summary>
        /// <param name="magneticHeading">Magnetic Heading value in degrees</param>
        public void SetMagneticHeading(double magneticHeading)
        {
            this.magneticHeading = new MagneticHeading(magneticHeading);
            actCompulsory[(int)CAT21FSPEC.MAGNETIC_HEADING] = true;
            df.Add(this.magneticHeading);
        }

        /// <summary>
        /// Returns Magnetic Heading data field.
        /// </summary>
        /// <returns>Magnetic Heading data field</returns>
        public MagneticHeading GetMagneticHeading()
        {
            if (actCompulsory[(int)CAT21FSPEC.MAGNETIC_HEADING])
                return this.magneticHeading;

            return null;
        }

        /// <summary>
        /// Creates the barometric vertical rate data field.
        /// </summary>
        /// <param name="barometricVerticalRate">Barometric Vertical Rate in Feet/Minute</param>
        public void SetBarometricVerticalRate(double barometricVerticalRate)
        {
            this.barometricVerticalRate = new BarometricVerticalRate(barometricVerticalRate);
            actCompulsory[(int)CAT21FSPEC.BAROMETRIC_VERTICAL_RATE] = true;
            df.Add(this.barometricVerticalRate);
        }

        /// <summary>
        /// Gets Barometric Vertical Rate data field.
        /// </summary>
        /// <returns>Barometric Vertical Rate data field</returns>
        public BarometricVerticalRate GetBarometricerticalRate()
        {
            if (actCompulsory[(int)CAT21FSPEC.BAROMETRIC_VERTICAL_RATE])
                return this.barometricVerticalRate;

            return null;
        }

        /// <summary>
        /// Creates the geometric vertical rate data field.
        /// </summary>
        /// <param name="geometricVerticalRate">Geometric Vertical Rate in Feet/Minute</param>
        public void SetGeometricVerticalRate(double geometricVerticalRate)
        {
            this.geometricVerticalRate = new GeometricVerticalRate(geometricVerticalRate);
            actCompulsory[(int)CAT21FSPEC.GEOMETRIC_VERTICAL_RATE] = true;
            df.Add(this.geometricVerticalRate);
        }

        /// <summary>
        /// Gets Geometric Vertical Rate data field.
        /// </summary>
        /// <returns>Geometric Vertical Rate data field</returns>
        public GeometricVerticalRate GetGeometricVerticalRate()
        {
            if (actCompulsory[(int)CAT21FSPEC.GEOMETRIC_VERTICAL_RATE])
                return geometricVerticalRate;

            return null;
        }

        /// <summary>
        /// Creates the Ground Vector data field
        /// </summary>
        /// <param name="groundSpeed">Speed component in Nautical Miles</param>
        /// <param name="trackAngle">Track angle in Degrees</param>
        public void SetGroundVector(double groundSpeed, double trackAngle)
        {
            groundVector = new GroundVector(groundSpeed, trackAngle);
            actCompulsory[(int)CAT21FSPEC.GROUND_VECTOR] = true;
            df.Add(groundVector);
        }

        /// <summary>
        /// Gets the Target Ground Vector.
        /// </summary>
        /// <returns>The ground vector data field</returns>
        public GroundVector GetGroundVector()
        {
            if (actCompulsory[(int)CAT21FSPEC.GROUND_VECTOR])
                return groundVector;

            return null;
        }

        /// <summary>
        /// Determines the rate of change of the track angle of an aircraft.
        /// </summary>
        /// <param name="TI">Turn direction indicator</param>
        /// <param name="FX">Extension indicator</param>
        /// <param name="p">Extension field messages.</param>
        public void SetRateOfTurn(RateOfTurn.TurnIndicator TI, bool FX, params object[] p)
        {
            List<DataFields> rotSubfields = new List<DataFields>();

            // p[0] and p[1] are read only when FX is set, so p must then hold at least two values.
            // With FX clear, the extension is passed as null and p is ignored.
            if (FX == true)
            {
                rateOfTurnValue = new RateOfTurnValue(p[0], p[1]);
                rotSubfields.Add(rateOfTurnValue);
                rateOfTurn = new RateOfTurn(rotSubfields, TI, FX);
            }
            else
            {
                rateOfTurn = new RateOfTurn(null, TI, FX);
            }
            actCompulsory[(int)CAT21FSPEC.RATE_OF_TURN] = true;
            df.Add(rateOfTurn);
        }

        /// <summary>
        /// Gets the rate of turn.
        /// </summary>
        /// <returns>The rate of turn.</returns>
        public RateOfTurn GetRateOfTurn()
        {
            if (actCompulsory[(int)CAT21FSPEC.RATE_OF_TURN])
                return rateOfTurn;

            return null;
        }

        /// <summary>
        /// Creates the target id string from the string 
        /// </summary>
        /// <param name="c">Target identification string</param>
        public void SetTargetIdentification(string c)
        {
            targetIdentification = new TargetIdentification(c);
            actCompulsory[(int)CAT21FSPEC.TARGET_IDENTIFICATION] = true;
            df.Add(targetIdentification);
        }


        /// <summary>
        /// Gets the target identification.
        /// </summary>
        /// <returns>A class containing target identification</returns>
        public TargetIdentification GetTargetIdentification()
        {
            if (actCompulsory[(int)CAT21FSPEC.TARGET_IDENTIFICATION])
                return targetIdentification;

            return null;
        }

        /// <summary>
        /// Creates the velocity accuracy field.
        /// </summary>
        /// <param name="velocityAccuracy">The velocity accuracy value</param>
        public void SetVelocityAccuracy(ushort velocityAccuracy)
        {
            this.velocityAccuracy = new VelocityAccuracy(velocityAccuracy);
            actCompulsory[(int)CAT21FSPEC.VELOCITY_ACCURACY] = true;
            df.Add(this.velocityAccuracy);
        }

        /// <summary>
        /// Gets the current quality of the velocity vector in terms of probability of reported value.
        /// </summary>
        /// <returns>A class that holds the velocity accuracy</returns>
        public VelocityAccuracy GetVelocityAccuracy()
        {
            if(actCompulsory[(int)CAT21FSPEC.VELOCITY_ACCURACY])
                return velocityAccuracy;

            return null;
        }

        /// <summary>
        /// Creates accuracy of time of day value
        /// </summary>
        /// <param name="timeOfDayAccuracy">Time of day accuracy value</param>
        public void SetTimeOfDayAccuracy(double timeOfDayAccuracy)
        {
            this.timeOfDayAccuracy = new TimeOfDayAccuracy(timeOfDayAccuracy);
            actCompulsory[(int)CAT21FSPEC.TIME_OF_DAY_ACCURACY] = true;
            df.Add(this.timeOfDayAccuracy);
        }

        /// <summary>
        /// Gets the accuracy of the transmitted value of time of day.
        /// </summary>
        /// <returns>The accuracy of time of day class</returns>
        public TimeOfDayAccuracy GetTimeOfDayAccuracy()
        {
            if (actCompulsory[(int)CAT21FSPEC.TIME_OF_DAY_ACCURACY])
                return timeOfDayAccuracy;

            return null;
        }

        /// <summary>
        /// Creates target status class.
        /// </summary>
        /// <param name="targetStatus">eTargetStatus enum with target status</param>
        public void SetTargetStatus(TargetStatus.eTargetStatus targetStatus)
        {
            this.targetStatus = new TargetStatus(targetStatus);
            actCompulsory[(int)CAT21FSPEC.TARGET_STATUS] = true;
            df.Add(this.targetStatus);
        }

        /// <summary>
        /// Gets the status related to the value of either the Mode-3/A code of the identification Mode S or ADS derived Aircraft Identification.
        /// </summary>
        public TargetStatus GetTargetStatus()
        {
            if (actCompulsory[(int)CAT21FSPEC.TARGET_STATUS])
                return this.targetStatus;

            return null;
        }

        /// <summary>
        /// Creates Emitter Category class.
        /// </summary>
        /// <param name="emitterCategory">eEmitterCategory with emitter category</param>
        public void SetEmitterCategory(EmitterCategory.eEmitterCategory emitterCategory)
        {
            this.emitterCategory = new EmitterCategory(emitterCategory);
            actCompulsory[(int)CAT21FSPEC.EMITTER_CATEGORY] = true;
            df.Add(this.emitterCategory);
        }

        /// <summary>
        /// Gets the characteristics of the originating target.
        /// </summary>
        /// <returns>A class harboring the eEmitterCategory enum value</returns>
        public EmitterCategory GetEmitterCategory()
        {
            if (actCompulsory[(int)CAT21FSPEC.EMITTER_CATEGORY])
                return emitterCategory;

            return null;
        }

        /// <summary>
        /// Creates Meteorological Information class.
        /// </summary>
        /// <param name="WS">Windspeed</param>
        /// <param name="WD">Wind direction</param>
        /// <param name="TMP">Temperature</param>
        /// <param name="TRB">Turbulence</param>
        /// <param name="FX">Extension Bit</param>
        /// <param name="p">Extension message</param>
        public void SetMetInformation(bool WS, bool WD, bool TMP, bool TRB,
            bool FX, params object[] p)
        {
            List<DataFields> metSubfields = new List<DataFields>();
            if (WS==true)
            {
                // p is positional whichever flags are set: p[0] is wind speed, p[1] wind
                // direction, p[2] temperature and p[3] turbulence. Example: TMP alone still reads
                // p[2], so p needs at least three entries.
                windSpeed = new WindSpeed(p[0]);
                metSubfields.Add(windSpeed);
            }
            if (WD == true)
            {
                windDirection = new WindDirection(p[1]);
                metSubfields.Add(windDirection);
            }
            if (TMP == true)
            {
                temperature = new Temperature(p[2]);
                metSubfields.Add(temperature);
            }
            if (TRB == true)
            {
                turbulence = new Turbulence(p[3]);
                metSubfields.Add(turbulence);
            }
            metInformation = new MetInformation(metSubfields, WS, WD, TMP, TRB);
            actCompulsory[(int)CAT21FSPEC.MET_REPORT] = true;
            df.Add(metInformation);
        }
        
        /// <summary>
        /// Gets the Met Information from the message
        /// </summary>
        public MetInformation GetMetInformation()
        {
            if (actCompulsory[(int)CAT21FSPEC.MET_REPORT])
                return metInformation;

            return null;
        }

        /// <summary>
        /// Creates intermediate state altitude class
        /// </summary>
        /// <param name="SAS">Source Availability Status</param>
        /// <param name="source">Source of Intermediate State Altitude</param>
        /// <param name="altitude">Intermediate State Altitude</param>
        public void SetIntermediateStateSelectedAltitude(bool SAS,
            IntermediateStateSelectedAltitude.eSource source, int altitude)
        {
            intermediateStateSelectedAltitude = new IntermediateStateSelectedAltitude
                (SAS, source, altitude);
            actCompulsory[(int)CAT21FSPEC.INTER_STATE_SEL_ALT] = true;
            df.Add(intermediateStateSelectedAltitude);
        }
        
        /// <summary>
        /// Gets the value of the intermediate state selected altitude
        /// </summary>
        /// <returns>Intermediate State Selected Altitude class</returns>
        public IntermediateStateSelectedAltitude GetIntermediateStateAltitude()
        {
            if (actCompulsory[(int)CAT21FSPEC.INTER_STATE_SEL_ALT])
                return intermediateStateSelectedAltitude;

            return null;
        }

        /// <summary>
        /// Creates final state altitude class
        /// </summary>
        /// <param name="MH">Mode Of Vertical Control (MV)</param>
        /// <param name="AH">Altitude Hold (AH)</param>
        /// <param name="AM">Approach Mode (AM)</param>
        /// <param name="altitude">Target Altitude Capability (TC)</param>
        public void SetFinalStateSelectedAltitude(bool MH, bool AH, bool AM, 
            int altitude)
        {
            finalStateSelectedAltitude = new FinalStateSelectedAltitude(MH, AH, AM,
                altitude);
            actCompulsory[(int)CAT21FSPEC.FINAL_STATE_SEL_ALT] = true;
            df.Add(finalStateSelectedAltitude);
        }

        /// <summary>
        /// Gets the Final State Selected Altitude class from the message
        /// </summary>
        public FinalStateSelectedAltitude GetFinalStateSelectedAltitude()
        {
            if (actCompulsory[(int)CAT21FSPEC.FINAL_STATE_SEL_ALT])
                return finalStateSelectedAltitude;

            return null;
        }

        /// <summary>
        /// Creates the Trajectory Intent data field from the given message.
        /// </summary>
        /// <param name="TIS">Trajectory Intent Status</param>
        /// <param name="TID">Trajectory Intent Data</param>
        /// <param name="FX">Extension Bit</param>
        /// <param name="p">Extension Parameters</param>
        public void SetTrajectoryIntent(bool TIS, bool TID, bool FX, params object[] p)
        {
            List<DataFields> trajSubfields = new List<DataFields>();
            if (TIS == true)
            {
                // With TIS set, p[0] to p[2] feed the status subfield, p[3] is the point count,
                // and the per-point values start at p[4].
                trajectoryIntentStatus = new TrajectoryIntentStatus(null,
                    p[0], p[1], p[2]);
                trajSubfields.Add(trajectoryIntentStatus);
                if (TID == true)
                {
                    // Unboxing with (int) needs a boxed int. A long, short or other type in p
                    // throws InvalidCastException.
                    int tids = (int)p[3];
                    // Each point takes twelve values. Example: 2 points take p[4] to p[27], so p
                    // needs 28 entries when TIS is set.
                    object[] perPointData = new object[tids * 12];
                    for (int i = 0; i < perPointData.Length; i++)
                        perPointData[i] = p[4 + i];
                    trajectoryIntentData = new TrajectoryIntentData(tids, perPointData);
                    trajSubfields.Add(trajectoryIntentData);
                }
            }
            else
            {
                if (TID == true)
                {
                    // Without TIS there is no status subfield, so the count moves to p[0] and the
                    // per-point values start at p[1]. With 2 points, p needs 25 entries.
                    int tids = (int)p[0];
                    object[] perPointData = new object[tids * 12];
                    for (int i = 0; i < perPointData.Length; i++)
                        perPointData[i] = p[1 + i];
                    trajectoryIntentData = new TrajectoryIntentData(tids, perPointData);
                    trajSubfields.Add(trajectoryIntentData);
                }
            }
            // The list is passed even when empty, which happens when TIS and TID are both clear.
            trajectoryIntent = new TrajectoryIntent(trajSubfields, TIS, TID, FX);
            actCompulsory[(int)CAT21FSPEC.TRAJECTORY_INTENT] = true;
            df.Add(trajectoryIntent);
        }

        /// <summary>
        /// Gets Trajectory Intent from the given CAT21 message
        /// </summary>
        /// <returns>Trajectory Intent</returns>
        public TrajectoryIntent GetTrajectoryIntent()
        {
            if (actCompulsory[(int)CAT21FSPEC.TRAJECTORY_INTENT])
                return trajectoryIntent;

            return null;
        }
        #endregion


        #region Message Creation method
        /// <summary>
        /// Overrides check method to verify that compulsory fields are present in message.
        /// </summary>
        /// <returns>Boolean, returns true if compulsory fields are present, false otherwise</returns>
        protected override bool CheckCompulsoryFields()
        {
            // This is true only if all five required items are flagged; extra optional items never
            // make it fail. Example: a message missing only INTER_STATE_SEL_ALT returns false.
            for (int i = 0; i < compulsory.Length; i++)
            {
                if (compulsory[i] && !actCompulsory[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Creates message
        /// </summary>
        /// <returns>Full ASTERIX data byte stream</returns>
        public byte[] CreateMessage()
        {
            List<byte> data = new List<byte>();
            // The FSPEC is built from the flags alone. It matches the fields chosen by
            // OrderedDataFields only while every flagged item also has its object set.
            byte[] fspec = GenerateFSPEC();
            List<byte> datafs = new List<byte>();

            // Data fields are rebuilt in FSPEC order from the item fields on every call, replacing
            // the array ProcessBytes produced. Calling a setter twice therefore emits only the
            // last value.
            dataFields = OrderedDataFields();
            for (int i = 0; i < dataFields.Length; i++)
            {
                datafs.AddRange(dataFields[i].GetBytes());
            }
            // Category
            cat = 21;
            // The first octet of the record is CAT, set here so a message built by hand still
            // carries category 21.
            bCat = BitConverter.GetBytes(cat)[0];
            // Length
            length = (short)(0x03 + datafs.Count + fspec.Length);
            bLength = BitConverter.GetBytes(length);
            // LEN is written high byte first, but BitConverter yields host order, so the bytes are
            // reversed on little-endian hosts. Example: 27 becomes 0x00, 0x1B.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bLength);
            
            
            data.Add(bCat);
            data.AddRange(bLength);
            data.AddRange(fspec);
            data.AddRange(datafs);

            this.data = data.ToArray();
            // This returns a second array, so changes made by the caller do not reach the copy
            // kept in this.data.
            return data.ToArray();
        }

        /// <summary>
        /// Returns the present data fields in FSPEC order, each once.
        /// </summary>
        private DataFields[] OrderedDataFields()
        {
            // Each position must equal the CAT21FSPEC ordinal of its item, because the same index
            // selects the flag in actCompulsory. Reordering this list or the enum without the
            // other pairs fields with the wrong bits.
            DataFields[] fields = { dataSourceIdentification, targetReportDescritor, timeOfDay,
                positionCoordinates, targetAddress, geometricAltitude, figureOfMerit,
                linkTechnologyIndicator, rollAngle, flightLevel, airSpeed, trueAirSpeed,
                magneticHeading, barometricVerticalRate, geometricVerticalRate, groundVector,
                rateOfTurn, targetIdentification, velocityAccuracy, timeOfDayAccuracy,
                targetStatus, emitterCategory, metInformation, intermediateStateSelectedAltitude,
                finalStateSelectedAltitude, trajectoryIntent };
            List<DataFields> ordered = new List<DataFields>();
            for (int i = 0; i < fields.Length; i++)
            {
                // An item is emitted only if it is flagged and its object exists. Subfield holders
                // such as windSpeed or trajectoryIntentStatus are not listed, and nothing here
                // writes them on their own.
                if (actCompulsory[i] && fields[i] != null)
                    ordered.Add(fields[i]);
            }
            return ordered.ToArray();
        }

        /// <summary>
        /// Creates variable length FSPEC
        /// </summary>
        /// <returns>FSPEC Octet table for message</returns>
        private byte[] GenerateFSPEC()
        {
            List<byte> data = new List<byte>();
            // Integer division already truncates, so the floor changes nothing: 26 / 7 = 3, plus
            // one octet for the remainder.
            int octets = (int)Math.Floor((double)(actCompulsory.Length / 7)) + 1; // 4 octets needed for 26 data fields.
            // This takes its length from compulsory, while the octet count comes from
            // actCompulsory. Both arrays are 26 long and must stay the same length for the bit
            // layout to line up.
            int lastOctetBits = compulsory.Length % 7;

            for (int i = 0; i < octets; i++)
            {
                int octet = 0x00;
                for (int j = 0; j < 7; j++)
                {
                    // The last octet carries only 26 % 7 = 5 items, indices 21 to 25. Bits for j
                    // of 5 and 6 stay zero. This also keeps i * 7 + j below 26, the length of
                    // actCompulsory, so RESERVED_EXPANSION_FIELD and SPECIAL_PURPOSE_FIELD are
                    // never encoded.
                    if (i==(octets-1) && j >= lastOctetBits)
                        continue;

                    // Index i * 7 + j is the CAT21FSPEC ordinal. Octet 0 holds
                    // DATA_SOURCE_IDENTIFICATION to FIGURE_OF_MERIT, octet 1 holds
                    // LINK_TECHNOLOGY_INDICATOR to BAROMETRIC_VERTICAL_RATE, and so on.
                    if (actCompulsory[i * 7 + j])
                    {
                        // Item j of an octet takes bit weight 2^(7-j): j = 0 is the top bit (128)
                        // and j = 6 is 2, which leaves the lowest bit for FX. Example: with items
                        // 0, 2, 4, 5 and 23 present, the octets are 0xAD, 0x01, 0x01, 0x20.
                        octet += (int)(Math.Pow(2, 7 - j));
                    }
                }
                // FX is set on every octet except the last, so the FSPEC is always four octets
                // long, even when the later octets hold no item.
                if (i < octets - 1)
                    octet += 1;
                data.Add((byte)octet);
            }
            return data.ToArray();
        }
        #endregion
    }
}
