/*
 * Marks a property to be filled with one paragraph of filler text, picked at random from a fixed
 * set of paragraphs. Through IMockableAttribute, the attribute hands out a generator delegate
 * rather than a value. Each call to that delegate picks a paragraph, so one generator can fill
 * many properties or objects with varied text. The set of paragraphs and the Random instance are
 * static, so every instance of the attribute draws from the same sequence. Because Inherited is
 * false, the attribute does not carry over to a property that overrides the marked one.
 */
namespace ValmeTec.Phone.Common.Mock
{
    using System;

    /// <summary>
    /// Specifies that this property should be fill with random paragraph.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class ParagraphAttribute : Attribute, IMockableAttribute
    {
        /// <summary>
        /// Random instance to generate random result.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Array of paragraph to be generated.
        /// </summary>
        /// <value>The paragraphs.</value>
        private static string[] paragraphs =
                    {

                        "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Duis vehicula ipsum ut lectus vestibulum lacinia. Mauris sed enim erat, a semper neque. Nunc id rutrum risus. Duis imperdiet feugiat urna nec sodales. Quisque a leo justo, at bibendum arcu. Quisque aliquam justo sed felis aliquam sed tincidunt libero venenatis. Donec dignissim metus rhoncus enim tincidunt aliquet. Class aptent taciti sociosqu ad litora torquent per conubia nostra, per inceptos himenaeos. Vestibulum blandit rutrum congue. Proin porttitor purus eu nisi dapibus venenatis fringilla nisi aliquam.",
                        "Etiam accumsan neque ac massa congue sit amet aliquet nunc commodo. Donec commodo varius lobortis. Nullam feugiat magna vel nisl mattis suscipit non ac augue. Donec a tortor ut ante congue adipiscing. Nullam placerat fringilla metus eu faucibus. Suspendisse dolor enim, condimentum ac convallis at, blandit et felis. Aenean ipsum neque, viverra at tempus a, bibendum sit amet lectus. Nullam sit amet purus eget lacus ultrices eleifend. Duis feugiat lacinia dui, eget ullamcorper ligula fermentum in. Fusce a est eu nulla vehicula auctor. Duis imperdiet interdum dolor eu hendrerit.",
                        "Cras aliquam metus vel erat accumsan egestas. Etiam interdum dignissim erat venenatis varius. Pellentesque vulputate tincidunt nulla, sit amet laoreet lorem dapibus malesuada. Mauris eu sagittis risus. Vivamus pharetra vestibulum erat id euismod. Mauris eu mi leo. Donec ultricies eleifend rhoncus. Ut varius metus ac justo mattis nec vestibulum neque tempus. Nulla auctor, massa a porta placerat, quam mi suscipit sem, venenatis scelerisque dui arcu a erat. Sed vel enim ac elit sagittis euismod. Aliquam tincidunt cursus turpis, quis rutrum eros accumsan a. Donec auctor sem eget quam ultrices varius semper ipsum accumsan. Vestibulum vel elit nibh, eget aliquam diam. Class aptent taciti sociosqu ad litora torquent per conubia nostra, per inceptos himenaeos. Cras dictum metus sit amet augue tempor aliquet. Vivamus vitae nunc nisl, condimentum volutpat justo.",
                        "Praesent et nunc eu tellus porta pulvinar at ut libero. Duis molestie sagittis lacus id pellentesque. Maecenas sed mi massa. Proin nisi purus, varius sit amet eleifend in, laoreet vitae augue. Etiam placerat ligula in tellus vulputate vel lacinia massa tempus. Sed orci urna, adipiscing sit amet imperdiet at, iaculis id est. Suspendisse vitae arcu libero, non consectetur purus. Integer velit urna, luctus ac volutpat a, pharetra nec lectus. Donec at leo vitae neque lacinia convallis nec eget turpis. Mauris lorem ipsum, sagittis quis elementum vitae, dictum sit amet erat. Quisque sem erat, euismod quis venenatis a, pulvinar ut dolor. Donec massa elit, ultricies vel lobortis sit amet, auctor a lorem. Aliquam orci mi, cursus sed lacinia ac, cursus convallis nulla.",
                        "Nullam vehicula dignissim tortor in iaculis. Donec ac arcu neque. Donec commodo vestibulum tempor. Morbi pharetra elit nec lorem aliquet tincidunt. Praesent semper, nulla ac mollis fringilla, urna felis tempor quam, ac cursus eros lacus id arcu. Sed nec purus velit. Phasellus nunc risus, sodales et laoreet a, aliquam in nisi. Curabitur varius ultrices dignissim.",
                    };

        /// <summary>
        /// A shared mocking generator that produces the text.
        /// </summary>
        /// <value>The generator.</value>
        public Func<object> GetGenerator()
        {
            // The index is drawn inside the lambda, not when GetGenerator runs, so each call to
            // the returned delegate makes a fresh random draw. The draws use the one static
            // Random, so calls on different attribute instances advance the same sequence.
            return () => paragraphs[random.Next(paragraphs.Length - 1)];
        }
    }
}
