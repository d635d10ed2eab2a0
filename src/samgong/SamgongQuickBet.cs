/*
 * Holds the bet cap and the ordered quick-bet amounts used by the bet panel.
 */
using System.Collections.Generic;
using UnityEngine;
namespace samgong
{
    public class SamgongQuickBet
    {
        public long maxBet;
        public List<long> listQuickBet;
    }
}
