// Stand-in for the Google Mobile Ads plug-in: a banner that prints what a phone would show of it.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        readonly int m_width;
        readonly int m_height;

        public AdSize(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        public override string ToString()
        {
            return m_width + "x" + m_height;
        }
    }

    public class AdRequest
    {
        readonly List<string> m_testDevices;

        AdRequest(List<string> testDevices)
        {
            m_testDevices = testDevices;
        }

        public override string ToString()
        {
            return m_testDevices.Count > 0 ? "a test ad for " + string.Join(", ", m_testDevices) : "an ad";
        }

        public class Builder
        {
            readonly List<string> m_testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                m_testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(m_testDevices);
            }
        }
    }

    /// <summary>
    /// Unlike the plug-in's banner, which loads and draws a real ad, this one only prints each call
    /// after its ad unit id.
    /// </summary>
    public class BannerView
    {
        readonly string m_adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            m_adUnitId = adUnitId;
            Print("created, " + adSize + " at " + position);
        }

        void Print(string what)
        {
            Console.WriteLine("Banner " + m_adUnitId + " " + what);
        }

        public void LoadAd(AdRequest request)
        {
            Print("loaded " + request);
        }

        public void Show()
        {
            Print("shown");
        }

        public void Hide()
        {
            Print("hidden");
        }

        public void Destroy()
        {
            Print("destroyed");
        }
    }
}
