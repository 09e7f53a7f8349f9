using Xamarin.Forms.Xaml;

// Every XAML file of the app is compiled by XamlC, also those whose class names no option.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
