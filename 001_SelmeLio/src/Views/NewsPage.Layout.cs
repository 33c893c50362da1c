/*
 * Builds the news page in code. A header row and a scrolling area hold the body SL, the related
 * list samp2 bound to TopComments and the comment list samp3 bound to Top3. Overlays are then
 * stacked on an AbsoluteLayout, where later children draw on top, so the share panel, visible from
 * the start, covers the rest. Named fields are registered in the page's name scope before Content
 * is set.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace SelmeLio.Views
{
    public partial class NewsPage : ContentPage
    {
        private Grid backbtn;
        private Label Titl;
        private SvgCachedImage topLab2;
        private ScrollView scrollView;
        private StackLayout SL;
        private ListView samp2;
        private Label qbpl;
        private ListView samp3;
        private Xamarin.CommunityToolkit.UI.Views.MediaElement mediaElementSound;
        private Frame a11;
        private Label wordmsg;
        private ActivityIndicator a1;
        private Grid lyBar;
        private MyEntry nc;
        private SvgCachedImage comm;
        private SvgCachedImage SC;
        private SvgCachedImage DZ;
        private Grid ShareBar;
        private Frame ShareF;
        private Grid QX;
        private ImageButton wx;
        private ImageButton pyq;
        private ImageButton qq;
        private ImageButton qqkj;
        private ImageButton wb;
        private PinchToZoomContainer xyp;
        private CachedImage xy;
        private Label closelb;

        //相关新闻（samp2）的模板：CreateNewsItemTemplate
        private sealed class RelatedNewsTemplateLoader
        {
            internal NewsPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // Runs for each row, so every related-news row gets its own view tree from
                // CreateNewsItemTemplate.
                return root.CreateNewsItemTemplate().CreateContent();
            }
        }

        //评论（samp3）的模板：CommentTemplate
        private sealed class CommentTemplateLoader
        {
            internal NewsPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                return new CommentTemplate().LoadDataTemplate();
            }
        }

        /// <summary>
        /// Before the move, the scroll stack holds SL, line, line, samp2; taking out index 2 and
        /// adding it again puts the second line after samp2.
        /// </summary>
        private void InitializeComponent()
        {
            Shell.SetNavBarHasShadow(this, false);
            Shell.SetTabBarIsVisible(this, false);
            Shell.SetNavBarIsVisible(this, false);

            var rootLayout = new AbsoluteLayout
            {
                Margin = new Thickness(0)
            };

            // Page grid: header row and scrolling content
            var pageGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutFlags(pageGrid, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(pageGrid, new Rectangle(0.5, 0.5, 1, 1));
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header
            var headerGrid = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            backbtn = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                WidthRequest = 40,
                HeightRequest = 40,
                IsVisible = false
            };
            Grid.SetColumn(backbtn, 0);
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.Tapped += TapGestureRecognizerBack_Tapped;
            backbtn.GestureRecognizers.Add(backTap);
            backbtn.Children.Add(new Label
            {
                Text = "\uf104",
                FontFamily = "FA",
                FontSize = 35,
                TextColor = new Color(0.2, 0.2, 0.2, 1),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 6, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            });
            headerGrid.Children.Add(backbtn);

            Titl = new Label
            {
                Text = "全部频道",
                TextColor = new Color(0.2, 0.2, 0.2, 1),
                FontSize = 24,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 15, 0, 0),
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(Titl, 1);
            headerGrid.Children.Add(Titl);

            var playGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 40, 0),
                WidthRequest = 40,
                HeightRequest = 40
            };
            Grid.SetColumn(playGrid, 2);
            var playTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            playTap.Tapped += TapGestureRecognizer_Tapped;
            playGrid.GestureRecognizers.Add(playTap);
            topLab2 = new SvgCachedImage
            {
                Source = "PlaySound.svg",
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            playGrid.Children.Add(topLab2);
            headerGrid.Children.Add(playGrid);

            var shareGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, -20, 0),
                WidthRequest = 40,
                HeightRequest = 40
            };
            Grid.SetColumn(shareGrid, 2);
            var shareTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            shareTap.Tapped += TapGestureRecognizerShare_Tapped;
            shareGrid.GestureRecognizers.Add(shareTap);
            shareGrid.Children.Add(new SvgCachedImage
            {
                Source = "ShareNews.svg",
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            });
            headerGrid.Children.Add(shareGrid);
            pageGrid.Children.Add(headerGrid);

            // Scrolling content
            scrollView = new ScrollView
            {
                Margin = new Thickness(15, 0, 7, 0)
            };
            Grid.SetRow(scrollView, 1);

            var contentStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 10, 0, 0)
            };

            SL = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            contentStack.Children.Add(SL);

            contentStack.Children.Add(new StackLayout
            {
                HeightRequest = 1,
                BackgroundColor = new Color(0.2, 0.2, 0.2, 0.125490203499794),
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            samp2 = new ListView
            {
                RowHeight = 100,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                SeparatorVisibility = SeparatorVisibility.Default,
                SelectionMode = ListViewSelectionMode.None,
                Margin = new Thickness(10, 0, 10, 0)
            };
            samp2.SetBinding(ListView.ItemsSourceProperty, "TopComments");
            samp2.ItemTapped += OnListViewItemTapped;
            Grid.SetRow(samp2, 3);

            contentStack.Children.Add(new StackLayout
            {
                HeightRequest = 1,
                BackgroundColor = new Color(0.2, 0.2, 0.2, 0.125490203499794),
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            qbpl = new Label
            {
                Text = "全部评论",
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, -10, 10, 0),
                TextColor = new Color(0.5098039507865906, 0.5098039507865906, 0.5098039507865906, 1)
            };
            qbpl.SetDynamicResource(VisualElement.StyleProperty, "SmallTLabelStyle");

            samp3 = new ListView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                SeparatorVisibility = SeparatorVisibility.Default,
                SelectionMode = ListViewSelectionMode.None,
                Margin = new Thickness(0),
                HasUnevenRows = true,
                RowHeight = 120
            };
            samp3.SetBinding(ListView.ItemsSourceProperty, "Top3");

            var footerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            footerStack.Children.Add(new Label
            {
                Text = "没有评论了",
                Margin = new Thickness(0, 20),
                TextColor = Color.Gray,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            });

            var bottomLine = new StackLayout
            {
                HeightRequest = 3,
                BackgroundColor = new Color(0.2, 0.2, 0.2, 0.125490203499794),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Item templates
            var relatedNewsLoader = new RelatedNewsTemplateLoader { root = this };
            var relatedNewsTemplate = new DataTemplate(relatedNewsLoader.LoadDataTemplate);
            relatedNewsLoader.parentValues = new object[] { relatedNewsTemplate, samp2, contentStack, scrollView, pageGrid, rootLayout, this };
            samp2.ItemTemplate = relatedNewsTemplate;
            contentStack.Children.Add(samp2);

            var separator = contentStack.Children[2];
            contentStack.Children.Remove(separator);
            contentStack.Children.Add(separator);
            contentStack.Children.Add(qbpl);

            var commentsLoader = new CommentTemplateLoader { root = this };
            var commentsTemplate = new DataTemplate(commentsLoader.LoadDataTemplate);
            commentsLoader.parentValues = new object[] { commentsTemplate, samp3, contentStack, scrollView, pageGrid, rootLayout, this };
            samp3.ItemTemplate = commentsTemplate;
            samp3.Footer = footerStack;
            contentStack.Children.Add(samp3);
            contentStack.Children.Add(bottomLine);

            scrollView.Content = contentStack;
            pageGrid.Children.Add(scrollView);
            rootLayout.Children.Add(pageGrid);

            // Audio player
            mediaElementSound = new Xamarin.CommunityToolkit.UI.Views.MediaElement
            {
                AutoPlay = false,
                ShowsPlaybackControls = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 30,
                Margin = new Thickness(0, 0, 0, 0)
            };
            AbsoluteLayout.SetLayoutFlags(mediaElementSound, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mediaElementSound, new Rectangle(0.5, 1, 1, 1));
            rootLayout.Children.Add(mediaElementSound);

            // Message toast
            a11 = new Frame
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(30, 8, 30, 8),
                CornerRadius = 10,
                BackgroundColor = new Color(0, 0, 0, 0.46666666865348816),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                BorderColor = new Color(1, 1, 1, 1)
            };
            AbsoluteLayout.SetLayoutFlags(a11, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(a11, new Rectangle(0.5, 0.5, 1, 1));
            wordmsg = new Label
            {
                Text = "",
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = new Color(1, 1, 1, 1),
                HorizontalOptions = LayoutOptions.End
            };
            wordmsg.SetDynamicResource(VisualElement.StyleProperty, "SmallLabelStyle");
            a11.Content = wordmsg;
            rootLayout.Children.Add(a11);

            // Loading indicator
            a1 = new ActivityIndicator
            {
                IsRunning = true,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(a1, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(a1, new Rectangle(0.5, 0.5, 1, 1));
            rootLayout.Children.Add(a1);

            // Comment bar
            lyBar = new Grid
            {
                Margin = new Thickness(0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            AbsoluteLayout.SetLayoutFlags(lyBar, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(lyBar, new Rectangle(0.5, 1, 1, 50));
            lyBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            lyBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            lyBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            lyBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            lyBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

            var entryFrame = new Frame
            {
                BorderColor = Color.Transparent,
                CornerRadius = 20,
                HasShadow = true,
                BackgroundColor = new Color(0.9647058844566345, 0.9647058844566345, 0.9647058844566345, 1),
                Margin = new Thickness(10, 0, 0, 0),
                HeightRequest = 36,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(entryFrame, 0);
            var entryStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center
            };
            nc = new MyEntry
            {
                Placeholder = "发表一下你的见解",
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                PlaceholderColor = new Color(0.7411764860153198, 0.7411764860153198, 0.7411764860153198, 1),
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
                Keyboard = Keyboard.Text,
                MaxLength = 100,
                ReturnType = ReturnType.Send
            };
            nc.Completed += Entry_Completed;
            entryStack.Children.Add(nc);
            entryFrame.Content = entryStack;
            lyBar.Children.Add(entryFrame);

            var commGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                WidthRequest = 30,
                HeightRequest = 30
            };
            Grid.SetColumn(commGrid, 1);
            var commTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            commTap.Tapped += TapGestureRecognizerComm_Tapped;
            commGrid.GestureRecognizers.Add(commTap);
            comm = new SvgCachedImage
            {
                Source = "AnswerNews.svg",
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                ClassId = "0"
            };
            commGrid.Children.Add(comm);
            lyBar.Children.Add(commGrid);

            var starGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                WidthRequest = 30,
                HeightRequest = 30
            };
            Grid.SetColumn(starGrid, 2);
            var starTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            starTap.Tapped += TapGestureRecognizerSC_Tapped;
            starGrid.GestureRecognizers.Add(starTap);
            SC = new SvgCachedImage
            {
                Source = "StarNews.svg",
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                ClassId = "0"
            };
            starGrid.Children.Add(SC);
            lyBar.Children.Add(starGrid);

            var likeGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                WidthRequest = 30,
                HeightRequest = 30
            };
            Grid.SetColumn(likeGrid, 3);
            var likeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            likeTap.Tapped += TapGestureRecognizerDZ_Tapped;
            likeGrid.GestureRecognizers.Add(likeTap);
            DZ = new SvgCachedImage
            {
                Source = "GoodNews.svg",
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                ClassId = "0"
            };
            likeGrid.Children.Add(DZ);
            lyBar.Children.Add(likeGrid);
            rootLayout.Children.Add(lyBar);

            // Share panel
            ShareBar = new Grid
            {
                Margin = new Thickness(0),
                BackgroundColor = new Color(0, 0, 0, 0.501960813999176),
                IsVisible = true
            };
            AbsoluteLayout.SetLayoutFlags(ShareBar, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ShareBar, new Rectangle(0.5, 0.5, 1, 1));

            ShareF = new Frame
            {
                Margin = new Thickness(0, 0, 0, -30),
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0),
                CornerRadius = 20
            };

            var shareButtonsGrid = new Grid
            {
                Margin = new Thickness(15, 0),
                HeightRequest = 190,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White
            };
            shareButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            shareButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            shareButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            shareButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            shareButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            shareButtonsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(120) });
            shareButtonsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            shareButtonsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

            QX = new Grid
            {
                Margin = new Thickness(0, -10, 0, 0),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumnSpan(QX, 5);
            Grid.SetRow(QX, 1);
            var cancelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            cancelTap.Tapped += TapGestureRecognizerQX_Tapped;
            QX.GestureRecognizers.Add(cancelTap);
            QX.Children.Add(new Label
            {
                Text = "取消",
                Style = (Style)Application.Current.Resources["MediumLabelStyle"],
                TextColor = new Color(0.2, 0.2, 0.2, 1),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            });
            shareButtonsGrid.Children.Add(QX);

            wx = new ImageButton
            {
                Source = "wx.png",
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 70
            };
            Grid.SetColumn(wx, 0);
            Grid.SetRow(wx, 0);
            wx.Clicked += wx_Clicked;
            shareButtonsGrid.Children.Add(wx);

            pyq = new ImageButton
            {
                Source = "pyq.png",
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 70
            };
            Grid.SetColumn(pyq, 1);
            Grid.SetRow(pyq, 0);
            pyq.Clicked += pyq_Clicked;
            shareButtonsGrid.Children.Add(pyq);

            qq = new ImageButton
            {
                Source = "QQ.png",
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 70
            };
            Grid.SetColumn(qq, 2);
            Grid.SetRow(qq, 0);
            qq.Clicked += qq_Clicked;
            shareButtonsGrid.Children.Add(qq);

            qqkj = new ImageButton
            {
                Source = "QQkj.png",
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 70
            };
            Grid.SetColumn(qqkj, 3);
            Grid.SetRow(qqkj, 0);
            qqkj.Clicked += qqkj_Clicked;
            shareButtonsGrid.Children.Add(qqkj);

            wb = new ImageButton
            {
                Source = "wb.png",
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 70
            };
            Grid.SetColumn(wb, 4);
            Grid.SetRow(wb, 0);
            wb.Clicked += wb_Clicked;
            shareButtonsGrid.Children.Add(wb);

            ShareF.Content = shareButtonsGrid;
            ShareBar.Children.Add(ShareF);
            rootLayout.Children.Add(ShareBar);

            // Zoomable picture view
            xyp = new PinchToZoomContainer
            {
                IsVisible = false,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = new Color(1, 1, 1, 0.9333333373069763),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(xyp, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(xyp, new Rectangle(0.5, 0.5, 1, 1));
            var pictureGrid = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            xy = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Xamarin.Forms.Aspect.AspectFit,
                Margin = new Thickness(5, 40)
            };
            pictureGrid.Children.Add(xy);
            xyp.Content = pictureGrid;
            rootLayout.Children.Add(xyp);

            closelb = new Label
            {
                Text = "\uf00d",
                FontFamily = "FA",
                FontSize = 30,
                TextColor = new Color(0, 0, 0, 1),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 20, 0),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(closelb, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(closelb, new Rectangle(1, 0, -1, -1));
            var closeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            closeTap.Tapped += TapGestureRecognizerClose_Tapped;
            closelb.GestureRecognizers.Add(closeTap);
            rootLayout.Children.Add(closelb);

            // Named elements
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);

            void Register(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            Register("backbtn", backbtn);
            Register("Titl", Titl);
            Register("topLab2", topLab2);
            Register("scrollView", scrollView);
            Register("SL", SL);
            Register("samp2", samp2);
            Register("qbpl", qbpl);
            Register("samp3", samp3);
            Register("mediaElementSound", mediaElementSound);
            Register("a11", a11);
            Register("wordmsg", wordmsg);
            Register("a1", a1);
            Register("lyBar", lyBar);
            Register("nc", nc);
            Register("comm", comm);
            Register("SC", SC);
            Register("DZ", DZ);
            Register("ShareBar", ShareBar);
            Register("ShareF", ShareF);
            Register("QX", QX);
            Register("wx", wx);
            Register("pyq", pyq);
            Register("qq", qq);
            Register("qqkj", qqkj);
            Register("wb", wb);
            Register("xyp", xyp);
            Register("xy", xy);
            Register("closelb", closelb);

            Content = rootLayout;
        }
    }
}
