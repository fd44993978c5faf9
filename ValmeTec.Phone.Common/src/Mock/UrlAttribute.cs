/*
 * Attribute whose generator returns an image link drawn at random from one of two fixed tables.
 * BigImageSize picks the table: the large one when true, which is also the default, and the small
 * one when false. The parameterless constructor and Url(true) therefore give the same result.
 */
using System;

namespace ValmeTec.Phone.Common.Mock
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UrlAttribute : Attribute, IMockableAttribute
    {
        public bool BigImageSize { get; private set; }

        /// <summary>
        /// Shared by all instances, so repeated generation continues a single random sequence.
        /// </summary>
        static Random random = new Random();
        static string[] bigImages = new string[] { "http://images.example/i/96/6A592A6DC03BA02058834E5832AFE4.jpg", "http://images.example/i/F0/912E54BA2131CD341F5EBBE7067.jpg", "http://images.example/i/B3/8FA56117FE4D147044F4C7D75AE525.jpg", "http://images.example/i/CF/85354AEEDC618BA75DADF6836E455.jpg", "http://images.example/i/A7/ECD133C7B3CFEAAA724938DBF32C44.jpg", "http://images.example/i/71/1A205A50A61A409F65477761A9E216.jpg", "http://images.example/i/42/B496C81D7E7E76D31DF3C4F16EA978.jpg", "http://images.example/i/FF/766DC8DD313011A1AFB6C6456D5C39.jpg", "http://images.example/i/4B/21CCE55F717B3441281F7E339C65.jpg", "http://images.example/i/A0/BB336C4C77D41B61A53BEBDFABFFF7.jpg"};
        static string[] smallImages = new string[] { "http://images.example/i/96/6A592A6DC03BA02058834E5832AFE4_m7_utrue_ofalse_ntrue_h154_w238_q20.jpg", "http://images.example/i/CF/85354AEEDC618BA75DADF6836E455_m7_utrue_ofalse_ntrue_h81_w122_q20.jpg", "http://images.example/i/4B/21CCE55F717B3441281F7E339C65_m7_utrue_ofalse_ntrue_h84_w56_q20.jpg", "http://images.example/i/A0/BB336C4C77D41B61A53BEBDFABFFF7_m7_utrue_ofalse_ntrue_h81_w122_q20.jpg", "http://images.example/i/56/83E3CBBB93B44CAEE441F73C6F12FB_m7_utrue_ofalse_ntrue_h84_w56_q20.jpg", "http://images.example/i/24/15AB6DC77717B67DB6C1BB5D482F_m7_utrue_ofalse_ntrue_h80_w120_q20.jpg", "http://images.example/i/2A/24D018E26684352452B7AA661A40D5_m7_utrue_ofalse_ntrue_h154_w238_q20.jpg"};

        public UrlAttribute()
        {
            BigImageSize = true;
        }

        /// <summary>
        /// imageSize is stored as BigImageSize, and passing false selects the small table.
        /// </summary>
        public UrlAttribute(bool imageSize)
        {
            BigImageSize = imageSize;
        }

        public Func<object> GetGenerator()
        {
            return () =>
            {
                // The table is chosen on every call from this instance's BigImageSize and a new
                // index is drawn each time, so two properties with the same attribute usually get
                // different links.
                return BigImageSize ? bigImages[random.Next(bigImages.Length - 1)] : smallImages[random.Next(smallImages.Length - 1)];
            };
        }
    }
}
