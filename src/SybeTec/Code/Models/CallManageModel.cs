/*
 * Property bags for call statistics: inbound and outbound totals keyed by a calltimes string,
 * per-operator inbound and outbound work, and per-operator online time and duration. Counts are
 * long, while rates, response times and most durations are String, so any formatting happens
 * before the values are set. No class holds logic or validation.
 */
using System;

namespace SybeTec.Code.Models
{
    public class InboundItem
    {
        public String calltimes { get; set; }
        public long inboundnum { get; set; }
        public long missnum { get; set; }
        public long throughnum { get; set; }
        /// <summary>
        /// Stored as set; nothing here derives it from missnum and inboundnum or checks that it
        /// matches them.
        /// </summary>
        public String missrate { get; set; }
        public String throughrate { get; set; }
        public String servicesrate { get; set; }
        public String responsetime { get; set; }
        public String duration { get; set; }
    }


    public class CallOutItem
    {
        public String calltimes { get; set; }
        public long calloutsum { get; set; }

        public long callnum { get; set; }
        public String callrate { get; set; }
        public String duration { get; set; }
    }


    public class CallInWork
    {
        public long operatorid { get; set; }
        public long inboundnum { get; set; }
        public long throughnum { get; set; }
        public String throughrate { get; set; }
        public long transfernum { get; set; }
        public String responsetime { get; set; }
        public String duration { get; set; }
    }

    public class CallOutWork
    {
        public long operatorid { get; set; }
        public long calloutnum { get; set; }
        public long callingnum { get; set; }
        public String callingrate { get; set; }
        public long transfernum { get; set; }
        public String duration { get; set; }
    }

    public class CustomerWork
    {
        public String operatorname { get; set; }
        /// <summary>
        /// The double and the stronlinetime string beside it are separate properties, and nothing
        /// here keeps them in step.
        /// </summary>
        public double onlinetime { get; set; }
        public String stronlinetime { get; set; }
        /// <summary>
        /// The same holds for this long and strduration.
        /// </summary>
        public long duration { get; set; }
        public String strduration { get; set; }
    }
}
