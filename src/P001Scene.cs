/*
 * Page P001. Once started, it calls ShowAds at once and then every 45 seconds.
 */
using UnityEngine;

public class P001Scene : PBase
    {
        protected override PageNumber GetPageNum()
        {
            return PageNumber.P001;
        }
        //子类所需要的都写在这里
        protected override void SuperStart()
        {
            base.SuperStart();

            // This string must stay equal to the method name below.
            InvokeRepeating("HandleShowAds", 0.0f, 45.0f);
        }

        private void HandleShowAds(){
            ShowAds();
        }
    }
