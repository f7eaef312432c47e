/*
 * Drives the shop page. It filters the catalogue goods by category into a browsable list, shows
 * the selected good's name, price, description, icon and 3D model, and picks which buy, get or
 * equip button appears. Update reads the buttons released this frame, switches category or item,
 * and calls buy. buy charges coins from the shared account and sets markers and counters, or goes
 * through an asynchronous in-app purchase for coin packs. fiche redraws everything from id_fiche
 * and m_presentation, so every change to those two is followed by a call to it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



public class MenuShop : MonoBehaviour
{
    /// <summary>
    /// Widgets are found by name under this page's root in Start; the product renderer and shop
    /// camera are looked up globally instead.
    /// </summary>
    UIRootItem gui_root;
    UIText gui_account;
    UIText gui_price;
    UIText gui_name;
    UIText gui_desc1;
    UIText gui_desc2;
    UIBaseItem gui_arrow_left;
    UIBaseItem gui_arrow_right;
    UIImage gui_icon;
    UIBaseItem gui_product_renderer;
    Camera m_shop_camera;
    UIImage gui_price_coin;

    public string CurrentProductCode
    {
        get
        {
            // Reads the good at id_fiche, so a product must be on display when this is called.
            return m_presentation[id_fiche].productcode;
        }
        // Setting a code shows that good's whole category with the good itself selected, through
        // filtrer(Good).
        set {
            Catalogue.Good g = Game.Instance.find_good(value);
            filtrer(g);
        }
    }

    /// <summary>
    /// Index into m_presentation of the good shown by fiche; the arrows move it one step, and
    /// category changes reset or clamp it.
    /// </summary>
    int id_fiche = 0;
    /// <summary>
    /// Goods of the current category in catalogue order, rebuilt by both filtrer overloads.
    /// </summary>
    List<Catalogue.Good> m_presentation = new List<Catalogue.Good>();
    /// <summary>
    /// State of the looping model animation, advanced by hand in Update; null when the shown model
    /// has no animation.
    /// </summary>
    AnimationState m_anim_state;

    public bool alreadybought(Catalogue.Good good)
    {
        Stockage.Account pa = Game.Instance.m_account;

        // A consumable counts as bought only when flagged onlyOnce; otherwise it stays buyable
        // whatever its marker says.
        if ( (!good.consommable || good.onlyOnce) && pa.test_marker(good.Marker))
            return true;

        return false;
    }

    public bool too_expensive(Catalogue.Good good)
    {
        Stockage.Account pa = Game.Instance.m_account;
        // Coin packs are never too expensive because they are paid through iap_buy, not with
        // coins.
        return good.price > pa.Coins && good.category != Catalogue.Category.CoinPacks;
    }

    public bool canbuy(Catalogue.Good good)
    {
        return canbuy(good, false);
    }

    /// <summary>
    /// Checks in order: price (skipped when f_ignore_coins is true), ownership, prerequisites, then
    /// for unlock codes whether the mission is already finished; the first failing check returns
    /// false.
    /// </summary>
    public bool canbuy(Catalogue.Good good,bool f_ignore_coins)
    {
        Stockage.Account pa = Game.Instance.m_account;

        if (!f_ignore_coins && too_expensive(good))
            return false;

        if (alreadybought(good))
            return false;

        if (!requierements_fullfilled(good))
            return false;

        if (good.productcode.StartsWith("unlock"))
        {
            // Mission index comes from the code's last character: "unlock1" gives 0 and "unlock3"
            // gives 2; only one trailing digit is read.
            int id_mission = good.productcode[good.productcode.Length - 1] - '1';
            if (Game.Instance.mission_finished(id_mission))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Does not test price or canbuy itself; the Update handler tests too_expensive first and the
    /// visible button follows canbuy. Coin deductions cast the price to uint.
    /// </summary>
    public void buy(Catalogue.Good good)
    {
        Stockage.Account pa = Game.Instance.m_account;

        switch (good.category)
        {
            case Catalogue.Category.Bike:
                pa.Coins -= (uint)good.price;
                pa.set_marker(good.Marker);
                // Buying a bike or rider also equips it by storing its code under the bike or
                // rider key.
                pa.set_key("bike", good.productcode);
                Game.Instance.cb_mission_spend(good.price);
                break;

            case Catalogue.Category.Riders:
                pa.Coins -= (uint)good.price;
                pa.set_marker(good.Marker);
                pa.set_key("rider", good.productcode);
                Game.Instance.cb_mission_spend(good.price);
                break;

            case Catalogue.Category.Powers:
                pa.Coins -= (uint)good.price;
                // Consumable powers add Value to the stored count (a count of 2 with Value 3
                // becomes 5) and set no marker, so they stay buyable.
                if (good.consommable)
                    pa.set_counter(good.Marker, good.Value + pa.get_counter(good.Marker));
                else
                {
                    // The unlock power unlocks a mission instead of setting a marker, using the
                    // same last-digit index as canbuy.
                    if (good.productcode.StartsWith("unlock"))
                    {
                        int id_mission = good.productcode[good.productcode.Length - 1] - '1';
                        Game.Instance.mission_unlock(id_mission);
                    }
                    else
                    {
                        pa.set_marker(good.Marker);
                    }
                }
                Game.Instance.cb_mission_spend(good.price);
                break;

            case Catalogue.Category.Tricks:
                pa.Coins -= (uint)good.price;
                pa.set_marker(good.Marker);
                Game.Instance.cb_mission_spend(good.price);
                break;

            case Catalogue.Category.CoinPacks:

                // Coin packs are paid outside the game; the callback runs when the purchase
                // completes and credits the account only on success.
                Game.Instance.iap_buy(good, (f_success)=>
                    {
                        if (f_success)
                        {
                            // A pack whose marker is "coins" adds Value coins; any other pack only
                            // sets its marker.
                            if (good.Marker == "coins")
                            {
                                pa.Coins += (uint)good.Value;
                                Game.Instance.cb_mission_collect(good.Value);
                            }
                            else
                            {
                                pa.set_marker(good.Marker);
                            }

                            Game.Instance.cb_achievement_buy_product(good);
                        }

                        // The screen is refreshed whether the purchase succeeded or failed.
                        display_account();
                        fiche();
                    });

                // iap_buy is asynchronous: the callback refreshes the screen
                return;
        }
        
        // Redraws the balance and the product card after the coin and marker changes, then reports
        // the purchase; coin packs return early and report in their callback, only on success.
        display_account();
        fiche();
        Game.Instance.cb_achievement_buy_product(good);
    }

    /// <summary>
    /// Lists the goods that share toshow's category and selects toshow within that list.
    /// </summary>
    void filtrer(Catalogue.Good toshow) {

        Catalogue.Good[] liste = Game.Instance.m_catalogue.goods;
        m_presentation.Clear();

        foreach (Catalogue.Good g  in liste)
        {
            // Checked before the add, so Count is toshow's index in the filtered list; if toshow
            // is not in the catalogue, id_fiche keeps its old value.
            if (toshow == g)
                id_fiche = m_presentation.Count;

            if (toshow.category == g.category)
                m_presentation.Add(g);
        }

        fiche();
    }

    /// <summary>
    /// Lists one category and keeps id_fiche where it is while it stays in range.
    /// </summary>
    void filtrer(Catalogue.Category cat)
    {
        Catalogue.Good[] liste = Game.Instance.m_catalogue.goods;
        m_presentation.Clear();

        foreach(Catalogue.Good g  in liste)
        {
            if (cat == g.category)
              m_presentation.Add(g);
        }

        // Clamps the current index into the new list; an empty list gives 0, which fiche then logs
        // as out of range.
        if (m_presentation.Count > 0)
            id_fiche = Mathf.Clamp(id_fiche, 0, m_presentation.Count -1);
        else
            id_fiche = 0;

        fiche();
    }

    // Use this for initialization
    void Start()
    {
        gui_root = gameObject.GetComponent<UIRootItem>();

        gui_account = UI.SubItem<UIText>(gui_root, "account");
        gui_price = UI.SubItem<UIText>(gui_root, "price");
        gui_name = UI.SubItem<UIText>(gui_root, "nom");
        gui_desc1 = UI.SubItem<UIText>(gui_root, "description 1");
        gui_desc2 = UI.SubItem<UIText>(gui_root, "description 2");
        gui_icon = UI.SubItem<UIImage>(gui_root, "product icon");
        gui_price_coin = UI.SubItem<UIImage>(gui_root, "price coin icon");

        gui_arrow_left = UI.SubItem<UIBaseItem>(gui_root, "FlecheGaucheShop");
        gui_arrow_right = UI.SubItem<UIBaseItem>(gui_root, "FlecheDroiteShop");

        // Found globally rather than under this page's root.
        gui_product_renderer = UI.Item("product renderer");
        m_shop_camera = GameObject.Find("ShopCamera").GetComponent<Camera>();

        // Opens on bikes; the model and shop camera stay off until enable_render(true).
        filtrer(Catalogue.Category.Bike);
        fiche();
        display_account();
        enable_render(false);
    }

    /// <summary>
    /// Goods with no prerequisites always pass; tricks need any one prerequisite marker, and every
    /// other category needs all of them.
    /// </summary>
    bool requierements_fullfilled(Catalogue.Good good)
    {
        Stockage.Account pa = Game.Instance.m_account;

        if (good.requiredProducts.Length == 0)
            return true;

        if (good.category == Catalogue.Category.Tricks) // ALL OF them OR ONE
        {
            foreach (string pcode in good.requiredProducts)
            {
                if (pa.test_marker(pcode))
                    return true;
            }

            return false; // all fail
        }

        foreach (string pcode in good.requiredProducts)
        {

            if (!pa.test_marker(pcode))
                return false; // one fail
        }

        return true;
    }

    /// <summary>
    /// True only for an owned bike or rider that is not the one currently stored under its key;
    /// other categories are never equipped here.
    /// </summary>
    bool canequip(Catalogue.Good good)
    {

        Stockage.Account pa = Game.Instance.m_account;

        if (good.category != Catalogue.Category.Bike &&
            good.category != Catalogue.Category.Riders)
            return false;

        if (!pa.test_marker(good.Marker))
            return false;

        if (good.category == Catalogue.Category.Bike &&
            pa.get_key("bike") != good.productcode)
            return true;

        if (good.category == Catalogue.Category.Riders &&
            pa.get_key("rider") != good.productcode)
            return true;

        return false;
    }


    /// <summary>
    /// Shows at most one of the four action buttons for the good on display.
    /// </summary>
    void changement_du_bouton(Catalogue.Good good)
    {
        // Price is ignored here, so an unaffordable good still shows a buy button; pressing it
        // sends the player to the coin packs instead.
        bool b_canbuy = canbuy(good,true); // on considère qu'on peut acheter si l'on a PAS ASSEZ DE MONNAIE
        bool b_caneq = canequip(good);
        bool b_alreadybought = alreadybought(good);

        // always selects the Get button for repeatable purchases: consumable coin packs and every
        // power except the unlock one. Everything else gets Unlock.
        bool always = (good.category == Catalogue.Category.CoinPacks) ? good.consommable : false;

        if (good.category == Catalogue.Category.Powers)
        {
            always = true;
            if (good.productcode.StartsWith("unlock")) // cas tordu du seul powerup non consommable
                always = false;
        }
   
       
        if (b_canbuy)
        {
            UI.Item("BoutonUnlockShopGris").Visible = false;
            UI.Item("BoutonUnlockShop").Visible = !always;
            UI.Item("BoutonGetShop").Visible = always;
            UI.Item("BoutonEquipShop").Visible = false;
        }
        else
        {
            // Bikes and riders that are owned but not equipped get the Equip button.
            if (b_caneq)
            {
                UI.Item("BoutonUnlockShopGris").Visible = false;
                UI.Item("BoutonUnlockShop").Visible = false;
                UI.Item("BoutonGetShop").Visible = false;
                UI.Item("BoutonEquipShop").Visible = true;

            }
            else
            {
                // The grey Unlock button marks goods that can't be bought and aren't owned, such
                // as one missing a prerequisite or an unlock whose mission is finished; owned
                // goods show no button.
                UI.Item("BoutonUnlockShopGris").Visible = !b_alreadybought; // only if !already
                UI.Item("BoutonUnlockShop").Visible = false;
                UI.Item("BoutonGetShop").Visible = false;
                UI.Item("BoutonEquipShop").Visible = false;
            }
        }
    }

    void display_account()
    {
        // "#,#0" groups thousands and still prints 0 for an empty account; 12345 becomes 12,345
        // with the current culture's separator.
        gui_account.m_text = string.Format("{0:#,#0}", Game.Instance.m_account.Coins);
    }


    /// <summary>
    /// Linear search by product code; returns null when no good has it.
    /// </summary>
    public Catalogue.Good trouve_good(string pcode)
    {
        Catalogue.Catalogue c = Game.Instance.m_catalogue;

        foreach (Catalogue.Good g in c.goods)
            if (g.productcode == pcode)
                return g;

        return null;
    }


    /// <summary>
    /// Returns the first description carrying the good's code among tables of language sl; logs an
    /// error and returns null when there is none.
    /// </summary>
    Catalogue.GoodDescription trouve_description(Catalogue.Good good, SystemLanguage sl)
    {
        Catalogue.Catalogue c = Game.Instance.m_catalogue;

        foreach(Catalogue.DescriptionTranslation dt in c.translations)
        {
            if (dt.language != sl)
                continue;

            foreach(Catalogue.GoodDescription gd in dt.descriptions)
            {
                if (gd.productcode == good.productcode)
                    return gd;
            }
        }

        Debug.LogError(string.Format("item {0} as NO translation to {1}", good.productcode, sl.ToString()));

        return null;
    }

    Catalogue.GoodDescription trouve_description(Catalogue.Good good)
    {
        // try your language first

        Catalogue.GoodDescription gd = this.trouve_description(good, Game.Instance.Language);
        // Falls back to English when the game language lacks this good; when the game language is
        // English, the same search runs twice.
        gd = gd ?? this.trouve_description(good, SystemLanguage.English);
        return gd;
    }

    /// <summary>
    /// Redraws the whole product card for m_presentation[id_fiche]: arrows, name, price,
    /// description, icon, 3D model and action button.
    /// </summary>
    void fiche()
    {
        int item = id_fiche;
       
        // fleches
        gui_arrow_left.Visible = (item > 0);
        // Arrows are shown only where a neighbour exists, which keeps the arrow handlers in Update
        // within range.
        gui_arrow_right.Visible = (item < m_presentation.Count - 1);

        // bits
        if (item < 0 || item > m_presentation.Count - 1)
        {
            Debug.LogError("d√©passement de la taille de la table dans le shop");
            return;
        }

        Catalogue.Good good = m_presentation[item];
        Catalogue.GoodDescription gd = this.trouve_description(good);
        if (gd == null)
        {
            Debug.LogError("no translation to " + Game.Instance.Language.ToString() + " for item " + good.productcode);
            return;
        }


        // apparence des trucs
        gui_name.m_text = gd.name;
        
        // Free goods show the translated free label; coin packs show dashes without the coin icon
        // since they go through iap_buy; other goods show the price with "#,#" grouping.
        if (good.price == 0)
        {   
            gui_price.m_text = string.Format(Translate.translate("gratuit"));
            gui_price_coin.enabled = true;
        }
        else
            if (good.category == Catalogue.Category.CoinPacks)
            {
                gui_price.m_text = "---";
                gui_price_coin.enabled = false;
            }
            else
            {
                gui_price.m_text = string.Format("{0:#,#}", good.price);
                gui_price_coin.enabled = true;
            }

        // description ?
        if (requierements_fullfilled(good))
        {
            // Unlock goods describe the mission they unlock. The mission text goes through
            // Game.format with 35 and 2, and its first two entries fill the two description lines.
            if (gd.productcode.StartsWith("unlock"))
            {
                int id_mission = gd.productcode[gd.productcode.Length - 1] - '1';
                string[] lignes = Game.format(Game.Instance.mission_text(id_mission), 35, 2);
                gui_desc1.m_text = lignes[0];
                gui_desc2.m_text = lignes[1];
            }
            else
            {

                string desc = gd.description;
                // Each '#' is replaced by the account's counter for this good, or by the
                // translated none label when the counter is 0, which "#,#" alone would print as
                // empty.
                if (desc.Contains("#"))
                {
                    int count = Game.Instance.m_account.get_counter(good.Marker);
                    string count_st = count == 0 ? Translate.translate("aucun") : string.Format("{0:#,#}", count);
                    desc = desc.Replace("#", count_st);
                }

                // '%' separates the two description lines; any text after a second '%' is not
                // shown.
                string[] desc_ = desc.Split('%');
                gui_desc1.m_text = (desc_.Length > 0) ? desc_[0] : string.Empty;
                gui_desc2.m_text = (desc_.Length > 1) ? desc_[1] : string.Empty;
            }
        }
        else
        {
            // on vous dit ce qu'il faut acheter pour acheter.
            List<string> namelist = new List<string>(good.requiredProducts.Length);
            // Collects the names of prerequisites still missing. Owned bikes, tricks and riders
            // are skipped, as are powers held as a positive count or a marker; coin packs are
            // always listed.
            for (int i = 0; i < good.requiredProducts.Length; ++i)
            {
                Catalogue.Good g = trouve_good(good.requiredProducts[i]);

                switch (g.category)
                {
                    case Catalogue.Category.Bike:
                    case Catalogue.Category.Tricks:
                    case Catalogue.Category.Riders:
                        if (Game.Instance.m_account.test_marker(g.Marker))
                            continue; // already owned
                        break;
                    case Catalogue.Category.Powers:
                        // can be consummable
                        if (g.consommable && Game.Instance.m_account.get_counter(g.Marker) > 0)
                            continue; // we already hat % consommable
                        else
                            if (!g.consommable && Game.Instance.m_account.test_marker(g.Marker))
                                continue; // already
                        break;
                    case Catalogue.Category.CoinPacks:
                        break;
                }

                // Prerequisites without any description are left out of the list.
                Catalogue.GoodDescription gdd = trouve_description(g);

                if (gdd == null)
                    continue;

                namelist.Add(gdd.name);
            }

            // Tricks need any one prerequisite, so their names are joined with '/'; other
            // categories need all of them and use ','.
            string separator = (good.category == Catalogue.Category.Tricks) ? "/" : ",";
            string to_write = Translate.translate("you_requiere") + " " + string.Join(separator, namelist.ToArray());
            string[] lignes = Game.format(to_write, 38, 2);
            gui_desc1.m_text = lignes[0];
            gui_desc2.m_text = lignes[1];
        }

        // aligne les icones
        PseudoTexture icon_texure = null;
        // Takes the first icon whose productName equals the product code; the icon widget is
        // hidden when none matches.
        foreach (ProductIcon pi in Game.Instance.m_icons)
        {
            if (pi.productName == good.productcode)
            {
                icon_texure = pi.icon;
                break;
            }
        }

        gui_icon.Visible = icon_texure != null;
        gui_icon.ImageGood = icon_texure;

        // aligne le velo
        ProductModel model = null;

        // alligne le modele et l'animation
        foreach (ProductModel pm in Game.Instance.m_shopModels)
        {
            if (pm.productName == good.productcode)
            {
                model = pm;
                break;
            }    
        }

        // Without a model entry, the renderer, the camera and every child of ShopObjects are
        // turned off.
        if (model == null)
        {
            gui_product_renderer.enabled = false;
            m_shop_camera.enabled = false;
            Transform shopstuff = GameObject.Find("ShopObjects").transform;
            foreach (Transform child in shopstuff)
            {
                child.gameObject.SetActive(false); // no shop model -> HIDE EVERYTHING
            }
        }
        else
        {   
            gui_product_renderer.enabled = true;
            m_shop_camera.enabled = true;
            Transform shopstuff = GameObject.Find("ShopObjects").transform;
            Animation anim_target = null;
            // Only the child named by the model entry stays active; its Animation component is the
            // one played below.
            foreach (Transform child in shopstuff)
            {
                if (child.name == model.model)
                {
                    child.gameObject.SetActive(true);
                    anim_target = child.GetComponent<Animation>();
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }

            // anim
            m_anim_state = null;
            // The animation is set to loop, and m_anim_state keeps it so Update can advance its
            // time with UI.DeltaTime.
            if (!string.IsNullOrEmpty(model.animation))
            {
                anim_target.Play(model.animation);
                anim_target[model.animation].wrapMode = WrapMode.Loop;
                m_anim_state = anim_target[model.animation];
            }

            // velo, body, couleur ?? 
            if (model.apparence != EBikeAppearance.not_applicable && model.apparence != EBikeAppearance.not_defined)
                GameObject.Find("Bike Appearance").
                    GetComponent<BikeAppearance>().
                    Appearance = model.apparence;

            // The body is applied to the Bike Appearance object only when defined; like the
            // appearance above, an undefined value leaves the previous one in place.
            if (model.body != EBikerBody.not_defined)
                GameObject.Find("Bike Appearance").
                    GetComponent<BikeAppearance>().
                    BikerBody = model.body;

        }

        // boutons speciaux
        changement_du_bouton(good);

    }

    // Update is called once per frame
    void Update()
    {
        if (m_anim_state != null)
            m_anim_state.time += UI.DeltaTime;

        // Handles every widget released this frame, and redraws the balance once per click.
        foreach(UIBaseItem bi in gui_root.m_released)
        {
            display_account();
            Debug.Log("clik on -" + bi.name + "-");
            switch (bi.name)
            {
                // Category buttons reset the selection to the first good of that category.
                case "BoutonBMX":
                    id_fiche = 0;
                    filtrer(Catalogue.Category.Bike);
                    break;

                case "BoutonTricks":
                    id_fiche = 0;
                    filtrer(Catalogue.Category.Tricks);
                    break;

                case "BoutonRiders":
                    id_fiche = 0;
                    filtrer(Catalogue.Category.Riders);
                    break;

                case "BoutonPowers":
                    id_fiche = 0;
                    filtrer(Catalogue.Category.Powers);
                    break;

                case "BoutonCoins":
                    id_fiche = 0;
                    filtrer(Catalogue.Category.CoinPacks);
                    break;

                case "BoutonUnlockShopGris": // do nothing
                    break;

                case "BoutonUnlockShop":
                case "BoutonGetShop":
                    // Instead of buying something unaffordable, opens the coin packs at index 4,
                    // which filtrer clamps to the last pack when fewer than five exist.
                    if (too_expensive(m_presentation[id_fiche]))
                    {
                        id_fiche = 4;
                        filtrer(Catalogue.Category.CoinPacks);
                    }
                    else
                    {
                        buy(m_presentation[id_fiche]);
                    }
                    break;

                case "BoutonEquipShop":
                    // Equipping a bike goes through Game.Instance properties, while a rider writes
                    // the rider key directly; fiche then redraws so the Equip button disappears.
                    Catalogue.Good p = m_presentation[id_fiche];

                    switch (p.category)
                    {
                        case Catalogue.Category.Bike:
                            Game.Instance.BikeEquipment = p.productcode;
                            Game.Instance.BikeWanted = BikeAppearance.FromCode(p.productcode);
                            break;

                        case Catalogue.Category.Riders:
                            Game.Instance.m_account.set_key("rider", p.productcode);
                            break;

                        default:
                            Debug.LogError("on ne devrait pas essayer de faire un EQUIP sur "+p.productcode);
                            break;
                    }
                    
                    fiche();
                    break;

                // must be the Left fleche
                case "FlecheGaucheShop":
                    // The arrow buttons are visible only when this step stays in range.
                    id_fiche--;
                    fiche();
                    break;

                // must be the right fleche
                case "FlecheDroiteShop":
                    id_fiche++;
                    fiche();
                    break;

                // Leaving the shop turns off the camera and models, then returns, skipping any
                // other widgets released in the same frame.
                case "QuitShop":
                    UI.GoBack(this);
                    enable_render(false);
                    return;
            }
        }
    }

    /// <summary>
    /// Turns the shop camera and renderer on, redraws the current good and the balance, and reports
    /// the shop visit.
    /// </summary>
    void on_display()
    {
        enable_render(true);
        fiche();
        Game.Instance.cb_achievement_on_enter_shop();
        display_account();
    }

    /// <summary>
    /// Switches the product renderer and shop camera together and also deactivates the camera
    /// object; disabling hides every shop model, while enabling leaves the choice of model to
    /// fiche.
    /// </summary>
    public void enable_render(bool f_enable)
    {
        gui_product_renderer.enabled = f_enable;
        m_shop_camera.enabled = f_enable;
        m_shop_camera.gameObject.SetActive(f_enable); // ACTION KING KONG! pour éviter les 2 cams et la norme verte sans raison
        if (!f_enable)
        {
            Transform shopstuff = GameObject.Find("ShopObjects").transform;
            foreach (Transform child in shopstuff)
            {
                child.gameObject.SetActive(false); // no shop model -> HIDE EVERYTHING
            }
        }
    }
}
