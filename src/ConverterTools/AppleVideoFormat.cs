namespace ConverterProject.ConverterTools
{
    /// <summary>
    /// The formats of the device tiles: H.264 video with AAC audio in an .m4v file, scaled down
    /// to fit the device's screen.
    /// </summary>
    public static class AppleVideoFormat
    {
        public static readonly ConversionFormat iPad = DeviceFormat(1024, 768, false);
        public static readonly ConversionFormat iPhone4 = DeviceFormat(960, 640, false);
        public static readonly ConversionFormat iPhone1_3 = DeviceFormat(480, 320, true);
        public static readonly ConversionFormat AppleTV = DeviceFormat(1280, 720, false);
        public static readonly ConversionFormat iPodC_n = DeviceFormat(320, 240, true);
        public static readonly ConversionFormat iPodTouch = DeviceFormat(960, 640, false);
        public static readonly ConversionFormat iPodTouch1_3 = DeviceFormat(480, 320, true);
        public static readonly ConversionFormat iPod5G = DeviceFormat(320, 240, true);

        /// <summary>
        /// A picture larger than width x height is scaled down to fit inside it with its aspect
        /// ratio kept; a smaller one keeps its size. Both sides are made even, as H.264 with
        /// 4:2:0 colour needs. Older devices only play H.264's baseline profile.
        /// </summary>
        private static ConversionFormat DeviceFormat(int width, int height, bool baseline)
        {
            return new ConversionFormat(".m4v", string.Format(
                "-vf \"scale=w='min({0},iw)':h='min({1},ih)':force_original_aspect_ratio=decrease:force_divisible_by=2\" -c:v libx264 {2}-pix_fmt yuv420p -c:a aac",
                width, height, baseline ? "-profile:v baseline " : ""));
        }
    }
}
