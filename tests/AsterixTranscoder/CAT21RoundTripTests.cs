/*
 * Each test builds a CAT21Message through its setters and encodes it with CreateMessage. It then
 * decodes the bytes through AsterixFactory, whose ProcessHeader parses a block and whose
 * ReturnMessage hands back the result. Every getter must report true and give back the value that
 * was set, within a tolerance wherever encoding rounds a double. Separate cases cover the extremes
 * of signed fields, two enums packed into one octet, and setters called out of order with optional
 * items. A final case checks that a block of another category leaves ReturnMessage null rather
 * than returning the CAT21 message parsed before it.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AsterixTranscoder;

namespace Tests.AsterixTranscoder
{
    /// <summary>
    /// A CAT21 report built as ADSBTransmitter builds it, encoded and decoded again.
    /// </summary>
    [TestClass]
    public class CAT21RoundTripTests
    {
        // The fields in the order ADSBTransmitter sets them, with a negative latitude and roll.
        static CAT21Message Build(double latitude, double roll)
        {
            // Longitude, altitude, speeds, heading and callsign are fixed here; only latitude and
            // roll vary, so the sign test can reuse the same report.
            CAT21Message msg = new CAT21Message();
            msg.SetTimeOfDay(0.5);
            msg.SetPositionCoordinates(latitude, -58.5);
            msg.SetGeometricAltitude(3280.0);
            msg.SetRollAngle(roll);
            msg.SetFlightLevel(10);
            // The false here is the IM flag, which the round-trip test reads back with GetIM and
            // expects to be false.
            msg.SetAirspeed(false, 0.027);
            msg.SetTrueAirSpeed(97);
            msg.SetMagneticHeading(271.5);
            // Ground speed and track repeat the airspeed and magnetic heading values, so each pair
            // is checked against the same numbers.
            msg.SetGroundVector(0.027, 271.5);
            msg.SetTargetIdentification("ECEPL100");
            msg.SetTargetStatus(TargetStatus.eTargetStatus.NO_EMERGENCY_NOT_REPORTED);
            msg.SetEmitterCategory(EmitterCategory.eEmitterCategory.UAV);
            return msg;
        }

        static CAT21Message Decode(byte[] bytes)
        {
            // A fresh factory for each call keeps any block decoded earlier from affecting this
            // result.
            AsterixFactory factory = new AsterixFactory();
            factory.ProcessHeader(bytes);
            // A null from ReturnMessage passes through the cast unchanged and is caught by the
            // assert on the next line with a clear message.
            CAT21Message decoded = (CAT21Message)factory.ReturnMessage();
            Assert.IsNotNull(decoded, "ProcessHeader rejected the message CreateMessage built");
            return decoded;
        }

        [TestMethod]
        public void EveryFieldTheTransmitterSetsSurvivesTheRoundTrip()
        {
            CAT21Message msg = Decode(Build(-34.377, -12.34).CreateMessage());
            double d;
            string s;

            // Each double is compared within about one step of its field's resolution, for example
            // 1/128 s for time of day and 6.25 ft for altitude.
            Assert.IsTrue(msg.GetTimeOfDay().GetTimeOfDay(out d)); Assert.AreEqual(0.5, d, 1.0 / 128);
            Assert.IsTrue(msg.GetPositionCoordinates().GetLatitude(out d)); Assert.AreEqual(-34.377, d, 1e-4);
            Assert.IsTrue(msg.GetPositionCoordinates().GetLongitude(out d)); Assert.AreEqual(-58.5, d, 1e-4);
            Assert.IsTrue(msg.GetGeometricAltitude().GetGeometricAltitude(out d)); Assert.AreEqual(3280.0, d, 6.25);
            // With a tolerance of 0.011, a roll decoded with its sign lost, such as +12.34, would
            // fail.
            Assert.IsTrue(msg.GetRollAngle().GetRollAngle(out d)); Assert.AreEqual(-12.34, d, 0.011);
            Assert.IsTrue(msg.GetFlightLevel().GetFlightLevel(out d)); Assert.AreEqual(10.0, d, 0.25);
            bool im;
            Assert.IsTrue(msg.GetAirSpeed().GetIM(out im)); Assert.IsFalse(im);
            Assert.IsTrue(msg.GetAirSpeed().GetAirSpeed(out d)); Assert.AreEqual(0.027, d, 1e-4);
            ushort tas;
            // True airspeed comes back as a ushort, so it is compared exactly.
            Assert.IsTrue(msg.GetTrueAirSpeed().GetTrueAirSpeed(out tas)); Assert.AreEqual((ushort)97, tas);
            Assert.IsTrue(msg.GetMagneticHeading().GetMagneticHeading(out d)); Assert.AreEqual(271.5, d, 0.006);
            Assert.IsTrue(msg.GetGroundVector().GetGroundSpeed(out d)); Assert.AreEqual(0.027, d, 1e-4);
            Assert.IsTrue(msg.GetGroundVector().GetTrackAngle(out d)); Assert.AreEqual(271.5, d, 0.006);
            // The callsign has all eight characters, so it must come back unpadded and equal.
            Assert.IsTrue(msg.GetTargetIdentification().GetTargetIdentification(out s)); Assert.AreEqual("ECEPL100", s);
            TargetStatus.eTargetStatus status;
            Assert.IsTrue(msg.GetTargetStatus().GetTargetStatus(out status));
            Assert.AreEqual(TargetStatus.eTargetStatus.NO_EMERGENCY_NOT_REPORTED, status);
            EmitterCategory.eEmitterCategory category;
            Assert.IsTrue(msg.GetEmitterCategory().getEmitterCategory(out category));
            Assert.AreEqual(EmitterCategory.eEmitterCategory.UAV, category);
        }

        [TestMethod]
        public void SignedFieldsKeepTheirSignAtBothEndsOfTheRange()
        {
            // The sign bit alone (the most negative value) and a positive value just below it.
            CAT21Message msg = Decode(Build(-90.0, 327.0).CreateMessage());
            double d;
            Assert.IsTrue(msg.GetPositionCoordinates().GetLatitude(out d)); Assert.AreEqual(-90.0, d, 1e-4);
            Assert.IsTrue(msg.GetRollAngle().GetRollAngle(out d)); Assert.AreEqual(327.0, d, 0.011);
            // A latitude near the top of the range and a roll just below zero: if the sign were
            // dropped, -0.01 would decode as a large positive roll and miss the 0.011 tolerance.
            msg = Decode(Build(89.9, -0.01).CreateMessage());
            Assert.IsTrue(msg.GetPositionCoordinates().GetLatitude(out d)); Assert.AreEqual(89.9, d, 1e-4);
            Assert.IsTrue(msg.GetRollAngle().GetRollAngle(out d)); Assert.AreEqual(-0.01, d, 0.011);
        }
        [TestMethod]
        public void FieldsPackedAtABitOffsetKeepTheirValue()
        {
            // ATP and ARC share the second octet of the target report descriptor.
            CAT21Message msg = new CAT21Message();
            // A fresh message with just the descriptor set; the seven false flags leave ATP and
            // ARC as the only non-default parts of the item.
            msg.SetTargetReportDescriptor(false, false, false, false, false, false, false,
                TargetReportDescriptor.eATP._24_BIT_ICAO_ADDRESS, TargetReportDescriptor.eARC._100_FT);
            msg = Decode(msg.CreateMessage());
            TargetReportDescriptor.eATP atp;
            TargetReportDescriptor.eARC arc;
            Assert.IsTrue(msg.GetTargetReportDescriptor().GetATP(out atp));
            Assert.AreEqual(TargetReportDescriptor.eATP._24_BIT_ICAO_ADDRESS, atp);
            Assert.IsTrue(msg.GetTargetReportDescriptor().GetARC(out arc));
            Assert.AreEqual(TargetReportDescriptor.eARC._100_FT, arc);
        }

        [TestMethod]
        public void FieldsSetInAnyOrderWithTheOptionalOnesDecode()
        {
            // Set out of FSPEC order, a callsign shorter than eight characters, a rate of turn
            // with no extension, a selected altitude above 32767 ft and a vertical rate.
            CAT21Message msg = new CAT21Message();
            msg.SetEmitterCategory(EmitterCategory.eEmitterCategory.UAV);
            msg.SetRateOfTurn(RateOfTurn.TurnIndicator.RIGHT, false);
            msg.SetTargetIdentification("AB1");
            // 40000 is checked as an exact int, so a wrap past 32767 into a negative value would
            // fail the assert.
            msg.SetIntermediateStateSelectedAltitude(true, IntermediateStateSelectedAltitude.eSource.AIRCRAFT_ALTITUDE, 40000);
            msg.SetGeometricVerticalRate(-500);
            msg.SetTimeOfDay(0.5);
            msg = Decode(msg.CreateMessage());
            double d;
            string s;
            int altitude;
            RateOfTurn.TurnIndicator ti;
            Assert.IsTrue(msg.GetTimeOfDay().GetTimeOfDay(out d)); Assert.AreEqual(0.5, d, 1.0 / 128);
            // Trim allows the three-character callsign to come back padded to the full field
            // width.
            Assert.IsTrue(msg.GetTargetIdentification().GetTargetIdentification(out s)); Assert.AreEqual("AB1", s.Trim());
            Assert.IsTrue(msg.GetRateOfTurn().GetTurnIndicator(out ti)); Assert.AreEqual(RateOfTurn.TurnIndicator.RIGHT, ti);
            Assert.IsTrue(msg.GetIntermediateStateAltitude().GetAltitude(out altitude)); Assert.AreEqual(40000, altitude);
            Assert.IsTrue(msg.GetGeometricVerticalRate().GetGeometricalVerticalRate(out d)); Assert.AreEqual(-500.0, d, 6.25);
            EmitterCategory.eEmitterCategory category;
            Assert.IsTrue(msg.GetEmitterCategory().getEmitterCategory(out category));
            Assert.AreEqual(EmitterCategory.eEmitterCategory.UAV, category);
        }

        [TestMethod]
        public void ABlockOfAnotherCategoryAfterACAT21OneYieldsNoMessage()
        {
            // Unlike Decode, one factory is reused across blocks, so a stale CAT21 message could
            // leak into a later ReturnMessage.
            AsterixFactory factory = new AsterixFactory();
            factory.ProcessHeader(Build(-34.377, -12.34).CreateMessage());
            Assert.IsNotNull(factory.ReturnMessage());
            // A category 244 block with an empty body, then an unknown category.
            factory.ProcessHeader(new byte[] { 244, 0, 3 });
            Assert.IsNull(factory.ReturnMessage(), "category 244");
            // A CAT21 block is fed again so that a parsed message exists before the unknown
            // category is tried.
            factory.ProcessHeader(Build(-34.377, -12.34).CreateMessage());
            factory.ProcessHeader(new byte[] { 48, 0, 3 });
            Assert.IsNull(factory.ReturnMessage(), "category 48");
        }
    }
}
